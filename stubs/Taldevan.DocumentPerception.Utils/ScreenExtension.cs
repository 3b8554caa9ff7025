// Stand-in for Taldevan.DocumentPerception.Utils.ScreenExtension (document-perception screen helpers).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Taldevan.DocumentPerception.Utils
{
    public static class ScreenExtension
    {
        private const int MonitorDefaultToNearest = 2;

        /// <summary>
        /// The bounds (or work area) of the monitor showing <paramref name="window"/>, in pixels or
        /// in the window's device-independent units.
        /// </summary>
        public static Rect GetCurrentScreenRect(Window window, bool inPixels, bool workAreaOnly)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var monitor = MonitorFromWindow(hwnd, MonitorDefaultToNearest);
            var info = new MonitorInfo { Size = Marshal.SizeOf<MonitorInfo>() };
            if (!GetMonitorInfo(monitor, ref info))
            {
                return new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
            }

            var r = workAreaOnly ? info.WorkArea : info.Monitor;
            var rect = new Rect(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
            if (inPixels)
            {
                return rect;
            }

            var source = PresentationSource.FromVisual(window);
            if (source?.CompositionTarget == null)
            {
                return rect;
            }

            var transform = source.CompositionTarget.TransformFromDevice;
            return new Rect(transform.Transform(rect.TopLeft), transform.Transform(rect.BottomRight));
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MonitorInfo
        {
            public int Size;
            public NativeRect Monitor;
            public NativeRect WorkArea;
            public int Flags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MonitorInfo info);
    }
}
