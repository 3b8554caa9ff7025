// Stand-in for Sytazo.Windows.Native.Win32.Rectangle (the maker's Win32 interop library): RECT.
using System.Runtime.InteropServices;

namespace Sytazo.Windows.Native.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Rectangle
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width => Right - Left;

        public int Height => Bottom - Top;
    }
}
