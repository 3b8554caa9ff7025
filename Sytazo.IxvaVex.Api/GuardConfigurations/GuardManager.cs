using System;
using System.Diagnostics;

namespace Sytazo.IxvaVex.Api.GuardConfigurations
{
    /// <summary>
    /// Ends the guard process, so that it does not start the old version again.
    /// </summary>
    public static class GuardManager
    {
        public static void KillGuard()
        {
            foreach (var process in Process.GetProcessesByName(GuardConfiguration.GuardApplicationName))
            {
                using (process)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception)
                    {
                        // Already gone, or not ours to end.
                    }
                }
            }
        }
    }
}
