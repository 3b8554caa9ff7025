// Stand-in for Sytazo.Paint.Framework.ModeInputDragEventArgs (the maker's whiteboard framework).
using System.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A drag that a mode receives.
    /// </summary>
    public class ModeInputDragEventArgs : ModeInputEventArgs
    {
        public ModeInputDragEventArgs(Slide? slide, Point originPosition, Point position, Vector offsetToOrigin, Vector offsetToLast, DeviceType type)
            : base(slide, position, type)
        {
            OriginPosition = originPosition;
            OffsetToOrigin = offsetToOrigin;
            OffsetToLast = offsetToLast;
        }

        public Point OriginPosition { get; }

        public Vector OffsetToOrigin { get; }

        public Vector OffsetToLast { get; }

        public static ModeInputDragEventArgs FromDeviceInput(DeviceInputDragEventArgs e, Point originPosition, Point position, Vector offsetToOrigin, Vector offsetToLast, DeviceType type) =>
            new ModeInputDragEventArgs(null, originPosition, position, offsetToOrigin, offsetToLast, type) { Button = e.Button };
    }
}
