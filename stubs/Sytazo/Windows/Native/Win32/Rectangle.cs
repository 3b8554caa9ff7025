// Stand-in for Sytazo.Windows.Native.Win32.Rectangle: the Win32 RECT, in screen pixels.
namespace Sytazo.Windows.Native.Win32
{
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
