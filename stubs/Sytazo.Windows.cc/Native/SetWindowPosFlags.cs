// Stand-in for Sytazo.Windows.Native.Win32.SetWindowPosFlags (the maker's Win32 interop library).
using System;

namespace Sytazo.Windows.Native.Win32
{
    [Flags]
    public enum SetWindowPosFlags : uint
    {
        NoSize = 0x0001,
        NoMove = 0x0002,
        NoZOrder = 0x0004,
    }
}
