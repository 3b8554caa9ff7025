/*
 * Reads the update service's port from the 32-bit registry view. It tries the local-machine hive
 * first and the current-user hive only when that yields nothing. Any failure becomes an empty
 * string, which UpdateService treats as a cue to use its default port.
 */
using System;
using Microsoft.Win32;

namespace Sytazo.NorvavanUpdate3SDK.Utils
{
    internal static class PortHelper
    {
        private const string DefaultPortPath = "SOFTWARE\\Zeus\\Rpc\\NorvavanUpdate3";
        private const string PortKey = "port";

        /// <summary>
        /// Both base keys are opened once, when the class is first used, and every read shares
        /// them.
        /// </summary>
        private static readonly RegistryKey LmRegistryKey =
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

        private static readonly RegistryKey CuRegistryKey =
            RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);

        internal static string GetEu3Port()
        {
            var port = PortHelper.Read(PortKey, DefaultPortPath, LmRegistryKey);
            // An empty result from the machine hive falls back to the same path under the current
            // user.
            if (string.IsNullOrEmpty(port))
                port = PortHelper.Read(PortKey, DefaultPortPath, CuRegistryKey);

            return port;
        }

        public static string Read(string keyName, string registryKeyPath, RegistryKey registryKey)
        {
            try
            {
                var regKey = registryKey.OpenSubKey(registryKeyPath);
                if (regKey == null) return string.Empty;

                using (regKey)
                {
                    // The value must be stored as a DWORD: a DWORD of 40000 yields "40000", while
                    // a string value or a missing one makes the cast throw, and the catch returns
                    // an empty string.
                    return ((int)regKey.GetValue(keyName)).ToString();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
