// Stand-in for Sytazo.Windows.Native.Win32 (the maker's Win32 interop library): the user32 calls.
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Native.Win32
{
    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(nint hWnd, ref Rectangle lpRect);

        [DllImport("user32.dll")]
        public static extern nint MonitorFromWindow(nint hwnd, MonitorFlag dwFlags);

        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(nint hMonitor, ref MonitorInfo lpmi);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);
    }
}
