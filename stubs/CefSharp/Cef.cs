// Stand-in for CefSharp.Cef: the process-wide Chromium start. Initialize only marks it started.
namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static void EnableHighDPISupport()
        {
        }

        public static bool Initialize(CefSettings settings, bool performDependencyCheck, Wpf.HwndHost.WpfBrowserProcessHandler browserProcessHandler)
        {
            IsInitialized = true;
            return true;
        }
    }
}
