// Stand-in for Sytazo.Windows.Input.DeviceInputStartingEventArgs (the maker's WPF library).
using System;
using System.Windows;

namespace Sytazo.Windows.Input
{
    public class DeviceInputStartingEventArgs : EventArgs
    {
        public DeviceInputStartingEventArgs(DeviceType type, DeviceButton button, Point position)
        {
            Type = type;
            Button = button;
            Position = position;
        }

        public DeviceType Type { get; }

        public DeviceButton Button { get; }

        public Point Position { get; }

        public bool Cancel { get; set; }
    }
}
