// Stand-in for Sytazo.Windows.Mathematics.Geometries.Geometry2D (the maker's WPF library).
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.Mathematics.Geometries
{
    /// <summary>
    /// Plane geometry helpers.
    /// </summary>
    public static class Geometry2D
    {
        public static Point Center(Rect rect) => new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

        /// <summary>
        /// Union of the rects (empty for none).
        /// </summary>
        public static Rect UnionRect(System.Collections.Generic.IEnumerable<Rect> rects)
        {
            var result = Rect.Empty;
            foreach (var rect in rects)
            {
                result.Union(rect);
            }

            return result;
        }

        /// <summary>
        /// <paramref name="source"/> placed into <paramref name="target"/> with the given stretch, centred.
        /// </summary>
        public static Rect FillInto(Rect source, Rect target, RectStretch stretch)
        {
            if (stretch == RectStretch.Fill || source.Width <= 0 || source.Height <= 0)
            {
                return target;
            }

            var scaleX = target.Width / source.Width;
            var scaleY = target.Height / source.Height;
            var scale = stretch switch
            {
                RectStretch.Uniform => Math.Min(scaleX, scaleY),
                RectStretch.UniformToFill => Math.Max(scaleX, scaleY),
                _ => 1
            };
            var width = source.Width * scale;
            var height = source.Height * scale;
            return new Rect(target.X + (target.Width - width) / 2, target.Y + (target.Height - height) / 2, width, height);
        }

        /// <summary>
        /// The vector turned by <paramref name="angle"/> degrees.
        /// </summary>
        public static Vector Rotate(this Vector vector, double angle)
        {
            var matrix = Matrix.Identity;
            matrix.Rotate(angle);
            return matrix.Transform(vector);
        }

        /// <summary>
        /// Bounds of the rect turned by <paramref name="angle"/> degrees about its centre.
        /// </summary>
        public static Rect Rotate(this Rect rect, double angle) => RotateAt(rect, angle, Center(rect));

        /// <summary>
        /// Bounds of the rect turned by <paramref name="angle"/> degrees about <paramref name="center"/>.
        /// </summary>
        public static Rect RotateAt(this Rect rect, double angle, Point center)
        {
            var matrix = Matrix.Identity;
            matrix.RotateAt(angle, center.X, center.Y);
            return Rect.Transform(rect, matrix);
        }
    }
}
