// Stand-in for the maker's GetMonitor extension (Sytazo.Windows): the monitor that holds a visual's
// window, read through user32.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Sytazo.Windows
{
    public static class MonitorExtensions
    {
        public static Monitor GetMonitor(this Visual visual)
        {
            var hwnd = (PresentationSource.FromVisual(visual) as HwndSource)?.Handle ?? IntPtr.Zero;
            var monitor = MonitorFromWindow(hwnd, MonitorDefaultToNearest);
            var info = new MONITORINFO { cbSize = Marshal.SizeOf<MONITORINFO>() };
            GetMonitorInfo(monitor, ref info);
            var factor = (hwnd == IntPtr.Zero ? Dpi.System.FactorX : GetDpiForWindow(hwnd) / 96.0);
            var r = info.rcMonitor;
            return new Monitor(new Rect(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top), new Dpi(factor, factor));
        }

        /// <summary>
        /// Device pixels per WPF unit on each axis where the visual is shown.
        /// </summary>
        public static Size GetScalingRatioToDevice(this Visual visual)
        {
            var dpi = visual.GetMonitor().Dpi;
            return new Size(dpi.FactorX, dpi.FactorY);
        }

        private const uint MonitorDefaultToNearest = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hwnd);
    }
}
