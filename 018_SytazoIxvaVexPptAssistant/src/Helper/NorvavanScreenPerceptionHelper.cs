using System.Diagnostics;

namespace Sytazo.IxvaVex.PptAssistant.Helper;

internal static class NorvavanScreenPerceptionHelper
{
    /// <summary>
    /// The content-perception service process, reached over named-pipe IPC.
    /// </summary>
    private const string PerceptionProcessName = "NorvavanScreenPerception";

    /// <summary>
    /// Document perception needs 64-bit Windows 10 or later and the perception service running on
    /// this PC.
    /// </summary>
    public static bool IsSupportDocumentPerception()
    {
        if (!OsVersion.IsWin10OrGreater() || !Environment.Is64BitOperatingSystem)
        {
            return false;
        }

        var processes = Process.GetProcessesByName(PerceptionProcessName);
        foreach (var process in processes)
        {
            process.Dispose();
        }

        return processes.Length > 0;
    }
}
