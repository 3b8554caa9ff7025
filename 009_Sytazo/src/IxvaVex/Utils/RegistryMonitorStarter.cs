using System;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Sytazo.IxvaVex.Utils
{
    public static class RegistryMonitorStarter
    {
        /// <summary>
        /// Starts watching <paramref name="subKey"/> of <paramref name="hive"/>. False (and no
        /// monitor) when the key is missing or can't be opened, e.g. off Windows.
        /// </summary>
        public static Task<(bool, RegistryMonitor?)> StartMonitorRegistry(string subKey, RegistryHive hive, RegistryView view)
        {
            return Task.Run<(bool, RegistryMonitor?)>(() =>
            {
                try
                {
                    using var baseKey = RegistryKey.OpenBaseKey(hive, view);
                    var key = baseKey.OpenSubKey(subKey);
                    if (key == null)
                    {
                        return (false, null);
                    }

                    var monitor = new RegistryMonitor(key);
                    monitor.Start();
                    return (true, monitor);
                }
                catch (Exception)
                {
                    return (false, null);
                }
            });
        }
    }
}
