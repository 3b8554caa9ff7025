// Stand-in for Sytazo.Windows.Native.Win32.WindowPlacement: the Win32 WINDOWPLACEMENT; Size must
// hold the structure's size before it is read.
namespace Sytazo.Windows.Native.Win32
{
    public struct WindowPlacement
    {
        public uint Size;
        public uint Flags;
        public uint ShowCmd;
        public Point MinPosition;
        public Point MaxPosition;
        public Rectangle NormalPosition;
    }
}
