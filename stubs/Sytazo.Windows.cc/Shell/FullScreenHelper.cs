// Stand-in for Sytazo.Windows.Shell.FullScreenHelper (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Shell
{
    public static class FullScreenHelper
    {
        public static void StartFullScreen(Window window)
        {
            window.WindowStyle = WindowStyle.None;
            window.WindowState = WindowState.Maximized;
        }
    }
}
