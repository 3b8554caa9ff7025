// Stand-in for Sytazo.Windows.Mathematics.Geometries.LineSegment (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Mathematics.Geometries
{
    public readonly struct LineSegment
    {
        public LineSegment(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
        }

        public Point Point1 { get; }

        public Point Point2 { get; }

        /// <summary>
        /// A segment of two distinct points.
        /// </summary>
        public bool IsValid => Point1 != Point2;

        /// <summary>
        /// The point where the two segments cross, if they do.
        /// </summary>
        public static Point? Intersect(LineSegment a, LineSegment b)
        {
            var r = a.Point2 - a.Point1;
            var s = b.Point2 - b.Point1;
            var denominator = Vector.CrossProduct(r, s);
            if (denominator == 0)
            {
                return null;
            }

            var qp = b.Point1 - a.Point1;
            var t = Vector.CrossProduct(qp, s) / denominator;
            var u = Vector.CrossProduct(qp, r) / denominator;
            return t is >= 0 and <= 1 && u is >= 0 and <= 1 ? a.Point1 + t * r : null;
        }
    }
}
