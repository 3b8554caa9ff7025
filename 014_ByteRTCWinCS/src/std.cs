using System.Runtime.InteropServices;
namespace ByteRTCWinCS
{
    /// <summary>
    /// Native standard-library containers, passed only by pointer: <see cref="au"/> a string and
    /// <see cref="ix"/> a list.
    /// </summary>
    internal static class std
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct au
        {
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct ix
        {
        }
    }
}
