// Stand-in for Sytazo.Paint.Utilities.MathExtensions (the maker's whiteboard utilities).
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Utilities
{
    public static class MathExtensions
    {
        /// <summary>
        /// The bounds of the rect turned by the angle (degrees) about its centre.
        /// </summary>
        public static Rect Rotate(Rect rect, double angle)
        {
            var matrix = Matrix.Identity;
            matrix.RotateAt(angle, rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            return Rect.Transform(rect, matrix);
        }
    }
}
