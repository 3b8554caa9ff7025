// Stand-in for Sytazo.Windows.Input.DeviceInput (the maker's WPF library).
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// Device-neutral input of elements: attached actions and device capture.
    /// </summary>
    public static class DeviceInput
    {
        private static readonly DependencyProperty DeviceActionsProperty = DependencyProperty.RegisterAttached(
            "DeviceActions", typeof(DeviceActionCollection), typeof(DeviceInput), new PropertyMetadata(null));

        public static DeviceActionCollection GetDeviceActions(this DependencyObject element)
        {
            if (element.GetValue(DeviceActionsProperty) is not DeviceActionCollection actions)
            {
                actions = new DeviceActionCollection((UIElement) element);
                element.SetValue(DeviceActionsProperty, actions);
            }

            return actions;
        }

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
