// Stand-in for Sytazo.Windows.Input.DeviceInputCompletedEventArgs (the maker's WPF library).
using System;
using System.Windows;

namespace Sytazo.Windows.Input
{
    public class DeviceInputCompletedEventArgs : EventArgs
    {
        public DeviceInputCompletedEventArgs(DeviceType type, DeviceButton button, Point position)
        {
            Type = type;
            Button = button;
            Position = position;
        }

        public DeviceType Type { get; }

        public VirtualDeviceType VirtualType => Type switch
        {
            DeviceType.Touch => VirtualDeviceType.Touch,
            DeviceType.Stylus => VirtualDeviceType.Pen,
            _ => VirtualDeviceType.Mouse
        };

        public DeviceButton Button { get; }

        public Point Position { get; }
    }
}
