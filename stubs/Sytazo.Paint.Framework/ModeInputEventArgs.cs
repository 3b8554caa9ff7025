// Stand-in for Sytazo.Paint.Framework.ModeInputEventArgs (the maker's whiteboard framework).
using System;
using System.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Input that a mode receives: device, position and the element hit.
    /// </summary>
    public class ModeInputEventArgs : EventArgs
    {
        public ModeInputEventArgs(Slide? slide, Point position, DeviceType type)
        {
            Slide = slide;
            Position = position;
            Type = type;
        }

        public Slide? Slide { get; set; }

        /// <summary>
        /// The device id: -1 for the mouse, else the touch or stylus id.
        /// </summary>
        public int Id { get; set; } = -1;

        /// <summary>
        /// The points of this input, in slide coordinates.
        /// </summary>
        public System.Windows.Input.StylusPointCollection? StylusPoints { get; set; }

        public System.Windows.Input.StylusPointCollection GetStylusPoints() =>
            StylusPoints ?? new System.Windows.Input.StylusPointCollection { new System.Windows.Input.StylusPoint(Position.X, Position.Y) };

        public Point Position { get; }

        public DeviceType Type { get; }

        public VirtualDeviceType VirtualType => Type switch
        {
            DeviceType.Touch => VirtualDeviceType.Touch,
            DeviceType.Stylus => VirtualDeviceType.Pen,
            _ => VirtualDeviceType.Mouse
        };

        public DeviceButton Button { get; set; } = DeviceButton.Primary;

        public IModeHitTestProvider? HitTestProvider { get; set; }

        /// <summary>
        /// The element under the input, found through the hit test provider.
        /// </summary>
        public Element? Element => HitTestProvider?.Element ?? (Slide == null ? null : ElementHitTester.HitElement(Slide, Position, 0, ElementHitTestLevel.Current));

        public bool Handled { get; set; }

        /// <summary>
        /// The WPF input event this input came from, if any.
        /// </summary>
        public System.Windows.Input.InputEventArgs? OriginEventArgs { get; set; }
    }
}
