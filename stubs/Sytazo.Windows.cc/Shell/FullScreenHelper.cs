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

        /// <summary>
        /// Back to the window's normal size; the border style is left as it is.
        /// </summary>
        public static void EndFullScreen(Window window)
        {
            window.WindowState = WindowState.Normal;
        }
    }
}
