// Stand-in for Sytazo.Paint.Framework.ElementOutline (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Outline of an element: its bounds turned by its rotation.
    /// </summary>
    public class ElementOutline
    {
        private readonly Element _element;

        public ElementOutline(Element element) => _element = element;

        public Rect GetExternalBounds(bool includeEffect = false)
        {
            var (bounds, rotation) = ToBoundsRotation();
            var matrix = System.Windows.Media.Matrix.Identity;
            matrix.RotateAt(rotation, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            return System.Windows.Rect.Transform(bounds, matrix);
        }

        public (Rect bounds, double rotation) ToBoundsRotation() => (_element.Bounds, _element.Rotation);
    }
}
