// Stand-in for Sytazo.Windows.Core.Interop.WindowProc: a Win32 window procedure.
namespace Sytazo.Windows.Core.Interop
{
    public delegate nint WindowProc(nint hwnd, uint msg, nint wParam, nint lParam);
}
