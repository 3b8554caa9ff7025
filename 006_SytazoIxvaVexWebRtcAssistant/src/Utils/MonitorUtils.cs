using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Native.Win32;

namespace Sytazo.IxvaVex.WebRtcAssistant.Utils;

/// <summary>
/// The monitor a window is on: its work area and its DPI scale.
/// </summary>
internal static class MonitorUtils
{
    /// <summary>
    /// The work area, in screen pixels, of the monitor nearest to the window; null if it can't be read.
    /// </summary>
    public static Rectangle? GetMonitorWorkRect(nint hwnd)
    {
        var monitor = User32.MonitorFromWindow(hwnd, MonitorFlag.MONITOR_DEFAULTTONEAREST);
        var info = new MonitorInfo { Size = (uint) Marshal.SizeOf<MonitorInfo>() };
        return monitor != 0 && User32.GetMonitorInfo(monitor, ref info) ? info.WorkRect : null;
    }

    /// <summary>
    /// Screen pixels per device-independent unit on the window's monitor.
    /// </summary>
    public static (double FactorX, double FactorY) GetMonitorDpi(this Window window)
    {
        var dpi = VisualTreeHelper.GetDpi(window);
        return (dpi.DpiScaleX, dpi.DpiScaleY);
    }
}
