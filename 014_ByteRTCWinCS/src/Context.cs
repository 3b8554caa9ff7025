using System.Runtime.InteropServices;
namespace ByteRTCWinCS
{
    /// <summary>
    /// Native-side data; managed code only passes it by pointer and reads it through its wrapper.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Context
    {
    }
}
