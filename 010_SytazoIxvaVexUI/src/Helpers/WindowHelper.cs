/*
 * Scales a window and its root ScaleTransform to the screen it sits on: screens wider than 3000
 * units grow it by half, those narrower than 1500 shrink it to three quarters, and widths in
 * between leave it unchanged.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Forms;
using Sytazo.Windows;

namespace Sytazo.IxvaVex.UI.Helpers;

internal static class WindowHelper
{
    /// <summary>
    /// 为较大分辨率和较小分辨率适配窗口大小
    /// </summary>
    /// <param name="window">window</param>
    /// <param name="scaleTransform">窗口的根ScaleTransform</param>
    /// <param name="changeMinHeight">true时改变MinHeight、false时改变Height</param>
    public static void ScaleWindowByScreenResolution(Window window, ScaleTransform scaleTransform, bool changeMinHeight = false)
    {
        var screen = Screen.FromHandle(new WindowInteropHelper(window).Handle);
        var height = window.Height;
        var width = window.Width;

        // Width in device-independent units: 3840 pixels at a factor of 1.25 gives 3072, which
        // takes the enlarging branch.
        var screenWidth = screen.Bounds.Width / Dpi.System.FactorX;
        if (screenWidth > 3000)
        {
            // Shifting left and up by a quarter keeps the window centred as it grows by half: 800
            // wide becomes 1200, moved 200 left.
            var dHeight = height / 4;
            var dWidth = width / 4;

            window.Left -= dWidth;
            window.Top -= dHeight;

            if (changeMinHeight)
            {
                window.MinHeight *= 1.5;
            }
            else
            {
                window.Height *= 1.5;
            }


            window.Width *= 1.5;

            scaleTransform.ScaleX = 1.5;
            scaleTransform.ScaleY = 1.5;
        }
        else if (screenWidth < 1500)
        {
            // Shifting right and down by an eighth keeps the centre while shrinking to three
            // quarters: 800 wide becomes 600, moved 100 right.
            var dHeight = height / 8;
            var dWidth = width / 8;

            window.Left += dWidth;
            window.Top += dHeight;

            if (changeMinHeight)
            {
                window.MinHeight *= 0.75;
            }
            else
            {
                window.Height *= 0.75;
            }

            
            window.Width *= 0.75;

            scaleTransform.ScaleX = 0.75;
            scaleTransform.ScaleY = 0.75;
        }
    }
}
