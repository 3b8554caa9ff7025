// Stand-in for Sytazo.Windows.Native.Win32.MonitorInfo: the Win32 MONITORINFO; Size must hold the
// structure's size before it is read.
namespace Sytazo.Windows.Native.Win32
{
    public struct MonitorInfo
    {
        public uint Size;
        public Rectangle MonitorRect;
        public Rectangle WorkRect;
        public uint Flags;
    }
}
