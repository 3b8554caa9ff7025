// Stand-in for Sytazo.Paint.Framework.FrameShadowOffset (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class FrameShadowOffset : IBoundsOffsetController
    {
        private readonly Thickness _thickness;

        public FrameShadowOffset(Thickness thickness) => _thickness = thickness;

        public Rect Adjust(Rect bounds, object? info) =>
            new Rect(bounds.X - _thickness.Left, bounds.Y - _thickness.Top,
                bounds.Width + _thickness.Left + _thickness.Right, bounds.Height + _thickness.Top + _thickness.Bottom);
    }
}
