using System.Windows;

namespace Sytazo.IxvaVex.PptAssistant;

internal static class WindowExtensions
{
    /// <summary>
    /// True: a borderless topmost window covering the primary screen, until moved to the screen of
    /// the slide show. False: a normal window again.
    /// </summary>
    public static void SetFullScreenMode(this Window window, bool isFullScreen)
    {
        if (isFullScreen)
        {
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.WindowState = WindowState.Normal;
            window.Left = 0;
            window.Top = 0;
            window.Width = SystemParameters.PrimaryScreenWidth;
            window.Height = SystemParameters.PrimaryScreenHeight;
            window.Topmost = true;
        }
        else
        {
            window.Topmost = false;
            window.ResizeMode = ResizeMode.CanResize;
        }
    }
}
