// Stand-in for CefSharp.Wpf.HwndHost.WpfBrowserProcessHandler: pumps Chromium's messages on the
// WPF dispatcher.
using System.Windows.Threading;

namespace CefSharp.Wpf.HwndHost
{
    public class WpfBrowserProcessHandler
    {
        public WpfBrowserProcessHandler(Dispatcher dispatcher)
        {
        }
    }
}
