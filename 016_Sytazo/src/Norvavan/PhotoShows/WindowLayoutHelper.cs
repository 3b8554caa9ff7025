/*
 * Static helpers that size and place WPF windows relative to their monitors. They convert between
 * device pixels and device-independent units in several ways: WinForms Screen with GDI+ DPI, the
 * Monitor type with its Dpi factors, or User32 calls working in raw pixels. Most start from the
 * window's native handle, which is zero until the window has one; only the visibility check tests
 * for that.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Sytazo.Windows;
using Sytazo.Windows.Native.Win32;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 窗口布局辅助
    /// </summary>
    public static class WindowLayoutHelper
    {
        /// <summary>
        /// 实际DPI是默认DPI的倍数
        /// </summary>
        private const int DpiPercent = 96;

        /// <summary>
        /// Gets the window layout info, it include actual width, actual height, top and left of window.
        /// </summary>
        /// <returns>(double width, double height, double top, double left).</returns>
        public static (double Width, double Height, double Top, double Left) GetWindowLayoutInfo(Window window)
        {
            var windowHandle = new WindowInteropHelper(window).Handle;
            // For a maximized window the result is the full bounds of its screen, not the window's
            // own size and position properties.
            if (window.WindowState == WindowState.Maximized)
            {
                var screen = Forms.Screen.FromHandle(windowHandle);
                using var graphics = Drawing.Graphics.FromHwnd(windowHandle);
                // Ratio to 96 DPI: at 144 DPI it is 1.5, so a screen 2880 pixels wide reports a
                // width of 1920.
                double dpix = graphics.DpiX / DpiPercent;
                double dpiy = graphics.DpiY / DpiPercent;
                var actualWidth = screen.Bounds.Width / dpix;
                var actualHeight = screen.Bounds.Height / dpiy;
                // The origin is scaled as well, so a screen starting at pixel 2880 reports Left
                // 1920 at 1.5.
                var top = (double)screen.Bounds.Top / dpiy;
                var left = (double)screen.Bounds.Left / dpix;
                return (actualWidth, actualHeight, top, left);
            }

            // A normal or minimized window returns its own WPF properties as they are.
            var width = window.ActualWidth;
            var height = window.ActualHeight;
            var top1 = window.Top;
            var left1 = window.Left;
            return (width, height, top1, left1);
        }

        public static Size GetScreenSize(this Window window)
        {
            // The result is in units of the monitor holding the window, so 3840 by 2160 pixels
            // with factors of 2 gives 1920 by 1080.
            var monitor = window.GetMonitor();
            var w = monitor.PixelBounds.Width / monitor.Dpi.FactorX;
            var h = monitor.PixelBounds.Height / monitor.Dpi.FactorY;
            return new Size(w, h);
        }

        /// <summary>
        /// Set window to center of its monitor.
        /// </summary>
        /// <param name="window">Target window.</param>
        public static void ToScreenCenter(this Window window)
        {
            var rect = GetScreenSize(window);
            var monitor = window.GetMonitor();
            // The band is taken from the primary screen's height minus its work area, even when
            // the window sits on another monitor.
            var taskbarH = SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height;
            // Example: screen height 1080, window 600 and band 40 give (1080 - 600 - 40) / 2 =
            // 220, plus the monitor top in units.
            window.Top = ((float)(rect.Height - window.ActualHeight - taskbarH) / 2) + (monitor.PixelBounds.Top / monitor.Dpi.FactorY);
            window.Left = ((float)(rect.Width - window.ActualWidth) / 2) + (monitor.PixelBounds.Left / monitor.Dpi.FactorX);
        }

        public static bool CheckIsVisibleInAnyScreen(this Window window)
        {
            // An unloaded or hidden window, or one with no handle yet, counts as not visible.
            if (!window.IsLoaded || !window.IsVisible)
            {
                return false;
            }
            var windowHandle = new WindowInteropHelper(window).Handle;
            if (windowHandle == System.IntPtr.Zero)
            {
                return false;
            }
            Rectangle rect = default;
            // If GetWindowRect fails the result is false; otherwise overlap with any one monitor's
            // PixelBounds is enough.
            if (User32.GetWindowRect(windowHandle, out rect))
            {
                var bounds = new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
                return Monitor.Devices.Any(x => x.PixelBounds.IntersectsWith(bounds));
            }
            return false;
        }

        public static void SetWindowPosToOwnerWindowMonitor(Window window, nint ownerWindowHandle)
        {
            // Same placement without a horizontal margin.
            SetWindowPosToOwnerWindowMonitor(window, ownerWindowHandle, 0);
        }

        public static void SetWindowPosToOwnerWindowMonitor(Window window, nint ownerWindowHandle, int horizontalMargin)
        {
            nint windowHandle = new WindowInteropHelper(window).Handle;
            // MONITOR_DEFAULTTOPRIMARY falls back to the primary monitor when the owner lies on
            // none.
            nint monitorhandle = User32.MonitorFromWindow(ownerWindowHandle, MonitorFlag.MONITOR_DEFAULTTOPRIMARY);
            // GetMonitorInfo needs the structure size set before the call.
            MonitorInfo info = new MonitorInfo
            {
                Size = (uint)Marshal.SizeOf<MonitorInfo>()
            };

            if (User32.GetMonitorInfo(monitorhandle, ref info))
            {
                // Covers the whole monitor rectangle in pixels, not its work area, with the width
                // cut by horizontalMargin on the right; NoZOrder leaves the stacking order
                // unchanged.
                User32.SetWindowPos(windowHandle, nint.Zero, info.MonitorRect.Left, info.MonitorRect.Top, 
                    info.MonitorRect.Width - horizontalMargin, info.MonitorRect.Height, SetWindowPosFlags.NoZOrder);
            } //否则取不到的情况下先不移动窗口
        }
    }
}
