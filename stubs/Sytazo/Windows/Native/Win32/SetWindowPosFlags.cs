// Stand-in for Sytazo.Windows.Native.Win32.SetWindowPosFlags: the SWP_* flags of SetWindowPos.
using System;

namespace Sytazo.Windows.Native.Win32
{
    [Flags]
    public enum SetWindowPosFlags : uint
    {
        NoSize = 0x0001,
        NoZOrder = 0x0004,
    }
}
