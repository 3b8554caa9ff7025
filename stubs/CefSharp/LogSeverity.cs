// Stand-in for CefSharp.LogSeverity: how much Chromium writes to its log file.
namespace CefSharp
{
    public enum LogSeverity
    {
        Default,
        Verbose,
    }
}
