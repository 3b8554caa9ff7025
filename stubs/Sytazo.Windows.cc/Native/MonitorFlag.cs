// Stand-in for Sytazo.Windows.Native.Win32.MonitorFlag (the maker's Win32 interop library).
namespace Sytazo.Windows.Native.Win32
{
    public enum MonitorFlag
    {
        MONITOR_DEFAULTTONULL = 0,
        MONITOR_DEFAULTTOPRIMARY = 1,
        MONITOR_DEFAULTTONEAREST = 2,
    }
}
