// Stand-in for Sytazo.Windows.Input.DeviceInputDragEventArgs (the maker's WPF library).
using System;
using System.Windows;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// A drag of one input device (mouse, touch point or stylus).
    /// </summary>
    public class DeviceInputDragEventArgs : EventArgs
    {
        public DeviceInputDragEventArgs(int id, DeviceType type, DeviceButton button, Point originPosition, Point lastPosition, Point position)
        {
            Id = id;
            Type = type;
            Button = button;
            OriginPosition = originPosition;
            Position = position;
            OffsetToOrigin = position - originPosition;
            OffsetToLast = position - lastPosition;
        }

        public DeviceInputDragEventArgs(int id, DeviceType type, DeviceButton button, Point originPosition, Point position, Vector offsetToOrigin, Vector offsetToLast)
        {
            Id = id;
            Type = type;
            Button = button;
            OriginPosition = originPosition;
            Position = position;
            OffsetToOrigin = offsetToOrigin;
            OffsetToLast = offsetToLast;
        }

        public int Id { get; }

        public DeviceType Type { get; }

        private VirtualDeviceType? _virtualType;

        public VirtualDeviceType VirtualType
        {
            get => _virtualType ?? Type switch
            {
                DeviceType.Touch => VirtualDeviceType.Touch,
                DeviceType.Stylus => VirtualDeviceType.Pen,
                _ => VirtualDeviceType.Mouse
            };
            set => _virtualType = value;
        }

        public DeviceButton Button { get; }

        public Point OriginPosition { get; }

        public Point Position { get; }

        public Vector OffsetToOrigin { get; }

        public Vector OffsetToLast { get; }
    }
}
