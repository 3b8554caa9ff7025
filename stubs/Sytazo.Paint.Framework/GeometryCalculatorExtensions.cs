// Stand-in for Sytazo.Paint.Framework.GeometryCalculatorExtensions (the maker's whiteboard framework).
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Geometry helpers of the board.
    /// </summary>
    public static class GeometryCalculatorExtensions
    {
        /// <summary>
        /// The vector turned by <paramref name="angle"/> degrees.
        /// </summary>
        public static Vector GetRotateVector(this Vector vector, double angle)
        {
            var matrix = Matrix.Identity;
            matrix.Rotate(angle);
            return matrix.Transform(vector);
        }

        /// <summary>
        /// <paramref name="point"/> turned by <paramref name="angle"/> degrees about <paramref name="center"/>.
        /// </summary>
        public static Point Rotate(Point point, Point center, double angle)
        {
            var matrix = Matrix.Identity;
            matrix.RotateAt(angle, center.X, center.Y);
            return matrix.Transform(point);
        }

        public static bool IsWithin(this DateTime time, double milliseconds) => (DateTime.Now - time).TotalMilliseconds <= milliseconds;
    }
}
