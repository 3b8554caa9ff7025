// Stand-in for Sytazo.Windows.Native.Win32.MonitorFlag: which monitor MonitorFromWindow returns
// for a window on none.
namespace Sytazo.Windows.Native.Win32
{
    public enum MonitorFlag : uint
    {
        MONITOR_DEFAULTTOPRIMARY = 1,
        MONITOR_DEFAULTTONEAREST = 2,
    }
}
