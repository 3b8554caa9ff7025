// Stand-in for Sytazo.Windows.Input.DeviceInput (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// Device-neutral input of elements: capture of mouse, touch and stylus together.
    /// </summary>
    public static class DeviceInput
    {
        public static void CaptureDevice(UIElement element)
        {
            element.CaptureMouse();
            element.CaptureStylus();
        }

        public static void ReleaseDeviceCapture(UIElement element)
        {
            element.ReleaseMouseCapture();
            element.ReleaseAllTouchCaptures();
            element.ReleaseStylusCapture();
        }
    }
}
