using Sytazo.DotNet.DataCollection.Model;
using Sytazo.DotNet.SimpleEsReporter;

namespace Sytazo.IxvaVex.UpdateFix.Utils;

internal static class LogHelper
{
    private static readonly object Locker = new();

    /// <summary>
    /// The log sits in the temp folder, since a rollback moves and deletes the version folder.
    /// </summary>
    private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "Sia.UpdateFix.log");

    /// <summary>
    /// Where Report posts; null reports nothing.
    /// </summary>
    public static SimpleReporter Reporter { get; set; }

    public static void Log(string message)
    {
        var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}";
        Console.WriteLine(line);
        try
        {
            lock (Locker)
            {
                File.AppendAllText(LogFile, line + Environment.NewLine);
            }
        }
        catch (Exception)
        {
            // ignored: logging must not stop a task
        }
    }

    public static void Log(string message, string detail)
    {
        Log(message + " " + detail);
    }

    /// <summary>
    /// Logs and sends one record (category1 = reason) to the ES collector, waiting a few seconds
    /// at most, because a task may exit the process right after.
    /// </summary>
    public static void Report(string reason, string msg)
    {
        Log($"[Report] {reason} {msg}");
        if (Reporter == null)
        {
            return;
        }
        try
        {
            var log = new LogData
            {
                Category1 = reason,
                Message = msg
            };
            Reporter.Report(log).Wait(TimeSpan.FromSeconds(5));
        }
        catch (Exception e)
        {
            Log("[Report] Failed", e.ToString());
        }
    }
}
