// Stand-in for Sytazo.Windows.Native.Win32.MonitorInfo (the maker's Win32 interop library): MONITORINFO.
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Native.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MonitorInfo
    {
        public uint Size;
        public Rectangle MonitorRect;
        public Rectangle WorkRect;
        public uint Flags;
    }
}
