// Stand-in for Sytazo.Paint.Framework.Settings.DeviceInputEventArgs (the maker's whiteboard framework).
using System;
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// The device-level part of a mode input: device, id, position and the WPF event it came from.
    /// </summary>
    public class DeviceInputEventArgs : EventArgs
    {
        public DeviceInputEventArgs(int id, Point position, DeviceType type, InputEventArgs? originEventArgs)
        {
            Id = id;
            Position = position;
            Type = type;
            OriginEventArgs = originEventArgs;
        }

        public int Id { get; }

        public Point Position { get; }

        public DeviceType Type { get; }

        public InputEventArgs? OriginEventArgs { get; }

        public StylusPointCollection? StylusPoints { get; init; }

        public StylusPointCollection GetStylusPoints() => StylusPoints ?? new StylusPointCollection { new StylusPoint(Position.X, Position.Y) };

        public static implicit operator DeviceInputEventArgs(ModeInputEventArgs e) =>
            new DeviceInputEventArgs(e.Id, e.Position, e.Type, e.OriginEventArgs) { StylusPoints = e.GetStylusPoints() };
    }
}
