using System.Diagnostics;

namespace Sytazo.IxvaVex.PptAssistant.Helper;

internal static class ProcessHelper
{
    /// <summary>
    /// PowerPoint runs as POWERPNT, WPS Presentation as wpp.
    /// </summary>
    private static readonly string[] PowerPointProcessNames = { "POWERPNT", "wpp" };

    /// <summary>
    /// Whether a PowerPoint or WPS Presentation process is running.
    /// </summary>
    public static bool HasPowerPointProcess()
    {
        foreach (var name in PowerPointProcessNames)
        {
            var processes = Process.GetProcessesByName(name);
            foreach (var process in processes)
            {
                process.Dispose();
            }

            if (processes.Length > 0)
            {
                return true;
            }
        }

        return false;
    }
}
