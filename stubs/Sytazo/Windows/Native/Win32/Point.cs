// Stand-in for Sytazo.Windows.Native.Win32.Point: the Win32 POINT, in screen pixels.
namespace Sytazo.Windows.Native.Win32
{
    public struct Point
    {
        public int X;
        public int Y;
    }
}
