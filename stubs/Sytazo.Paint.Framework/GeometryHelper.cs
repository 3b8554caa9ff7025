// Stand-in for Sytazo.Paint.Framework.GeometryHelper (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Bezier and path helpers of free shapes.
    /// </summary>
    public static class GeometryHelper
    {
        private static readonly DependencyProperty GeometryAdjusterProperty = DependencyProperty.RegisterAttached(
            "GeometryAdjuster", typeof(object), typeof(GeometryHelper), new PropertyMetadata(null));

        public static void SetGeometryAdjuster(DependencyObject element, object adjuster) => element.SetValue(GeometryAdjusterProperty, adjuster);

        /// <summary>
        /// Path through the key points: straight segments, with bezier segments starting at the indexes in <paramref name="bezierInfos"/>.
        /// </summary>
        public static Geometry GetBezierGeometry(List<Point> points, BezierInfos bezierInfos, bool isClosed = false, bool isJudgment = false)
        {
            var geometry = new StreamGeometry();
            if (points.Count == 0)
            {
                return geometry;
            }

            using (var context = geometry.Open())
            {
                context.BeginFigure(points[0], isClosed, isClosed);
                var i = 1;
                while (i < points.Count)
                {
                    var bezierIndex = bezierInfos.BezierIndexList.IndexOf(i - 1);
                    var type = bezierIndex >= 0 && bezierIndex < bezierInfos.BezierTypes.Count ? bezierInfos.BezierTypes[bezierIndex] : BezierType.Line;
                    if ((type == BezierType.Cubic || type == BezierType.CubicBezier) && i + 2 < points.Count)
                    {
                        context.BezierTo(points[i], points[i + 1], points[i + 2], true, true);
                        i += 3;
                    }
                    else if ((type == BezierType.Quadratic || type == BezierType.QuadraticBezier) && i + 1 < points.Count)
                    {
                        context.QuadraticBezierTo(points[i], points[i + 1], true, true);
                        i += 2;
                    }
                    else
                    {
                        context.LineTo(points[i], true, true);
                        i++;
                    }
                }
            }

            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// The control point that makes a quadratic bezier from <paramref name="p0"/> to <paramref name="p2"/> pass through <paramref name="p1"/>.
        /// </summary>
        public static Point GetBezierP1(Point p0, Point p1, Point p2) =>
            new Point(2 * p1.X - (p0.X + p2.X) / 2, 2 * p1.Y - (p0.Y + p2.Y) / 2);

        public static Point GetQuadraticBezierPoint(Point p0, Point p1, Point p2, double t) =>
            new Point(
                (1 - t) * (1 - t) * p0.X + 2 * t * (1 - t) * p1.X + t * t * p2.X,
                (1 - t) * (1 - t) * p0.Y + 2 * t * (1 - t) * p1.Y + t * t * p2.Y);

        public static Point GetCubicBezierPoint(Point p0, Point p1, Point p2, Point p3, double t)
        {
            var u = 1 - t;
            return new Point(
                u * u * u * p0.X + 3 * u * u * t * p1.X + 3 * u * t * t * p2.X + t * t * t * p3.X,
                u * u * u * p0.Y + 3 * u * u * t * p1.Y + 3 * u * t * t * p2.Y + t * t * t * p3.Y);
        }

        /// <summary>
        /// Key points of a path given in the path mini-language, and where its bezier segments start.
        /// </summary>
        public static List<Point> GetKeyPointsFromData(string data, out BezierInfos bezierInfos)
        {
            bezierInfos = new BezierInfos();
            var points = new List<Point>();
            var path = PathGeometry.CreateFromGeometry(Geometry.Parse(data));
            foreach (var figure in path.Figures)
            {
                points.Add(figure.StartPoint);
                foreach (var segment in figure.Segments)
                {
                    switch (segment)
                    {
                        case BezierSegment bezier:
                            bezierInfos.BezierIndexList.Add(points.Count - 1);
                            bezierInfos.BezierTypes.Add(BezierType.Cubic);
                            points.AddRange(new[] { bezier.Point1, bezier.Point2, bezier.Point3 });
                            break;
                        case QuadraticBezierSegment quadratic:
                            bezierInfos.BezierIndexList.Add(points.Count - 1);
                            bezierInfos.BezierTypes.Add(BezierType.Quadratic);
                            points.AddRange(new[] { quadratic.Point1, quadratic.Point2 });
                            break;
                        case LineSegment line:
                            points.Add(line.Point);
                            break;
                        case PolyLineSegment polyLine:
                            points.AddRange(polyLine.Points);
                            break;
                    }
                }
            }

            return points;
        }
    }
}
