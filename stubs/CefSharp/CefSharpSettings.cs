// Stand-in for CefSharp.CefSharpSettings: global switches set before Chromium starts.
namespace CefSharp
{
    public static class CefSharpSettings
    {
        public static bool ConcurrentTaskExecution { get; set; }
    }
}
