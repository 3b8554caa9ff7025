// Stand-in for Sytazo.Windows.Shell.PerformanceDesktopTransparentWindow (the maker's WPF library).
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Controls;

namespace Sytazo.Windows.Shell
{
    /// <summary>
    /// A borderless transparent window over the desktop.
    /// </summary>
    public class PerformanceDesktopTransparentWindow : SafeWindow
    {
        public PerformanceDesktopTransparentWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
        }
    }
}
