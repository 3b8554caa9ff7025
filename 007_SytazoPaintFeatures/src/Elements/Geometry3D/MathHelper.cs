using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 三维几何计算的常用数学方法。
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// 二分之一。
        /// </summary>
        public const double Half = 0.5;

        /// <summary>
        /// 2π 对应的角度。
        /// </summary>
        public const double DegreeOfDoublePi = 360;

        /// <summary>
        /// 所有元素都为 0 的矩阵。
        /// </summary>
        public static readonly Matrix3D ZeroMatrix = new Matrix3D(0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);

        public static double RadiansToDegree(double radians) => radians * 180 / Math.PI;

        public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180;

        public static Point Center(Point p1, Point p2) => new Point((p1.X + p2.X) * Half, (p1.Y + p2.Y) * Half);

        public static Point3D Center(Point3D p1, Point3D p2) =>
            new Point3D((p1.X + p2.X) * Half, (p1.Y + p2.Y) * Half, (p1.Z + p2.Z) * Half);

        /// <summary>
        /// 点集的重心；空集返回原点。
        /// </summary>
        public static Point3D Center(IEnumerable<Point3D> points)
        {
            var list = points.ToList();
            if (list.Count == 0)
            {
                return new Point3D();
            }

            return new Point3D(list.Average(p => p.X), list.Average(p => p.Y), list.Average(p => p.Z));
        }

        public static bool HasAnyNaN(Rect rect) =>
            double.IsNaN(rect.X) || double.IsNaN(rect.Y) || double.IsNaN(rect.Width) || double.IsNaN(rect.Height);

        public static bool HasAnyNaN(Size3D size) => double.IsNaN(size.X) || double.IsNaN(size.Y) || double.IsNaN(size.Z);

        public static bool HasAnyInfinity(Size3D size) =>
            double.IsInfinity(size.X) || double.IsInfinity(size.Y) || double.IsInfinity(size.Z);

        public static bool IsZeroSize(Rect rect) => rect.IsEmpty || rect.Width == 0 || rect.Height == 0;

        public static bool IsEqual(Matrix3D m1, Matrix3D m2) => m1.Equals(m2);

        /// <summary>
        /// 点到线段的距离是否不超过 <paramref name="tolerance"/>。
        /// </summary>
        public static bool IsPointOnLine(Point start, Point end, Point point, double tolerance)
        {
            var line = end - start;
            var lengthSquared = line.LengthSquared;
            if (lengthSquared == 0)
            {
                return (point - start).Length <= tolerance;
            }

            var t = Math.Max(0, Math.Min(1, Vector.Multiply(point - start, line) / lengthSquared));
            var nearest = start + t * line;
            return (point - nearest).Length <= tolerance;
        }

        /// <summary>
        /// 在高度 <paramref name="y"/> 的水平圆上取角度为 <paramref name="degree"/> 的点。
        /// </summary>
        public static Point3D GetPointAtCircle(double radius, double degree, double y)
        {
            var radians = DegreesToRadians(degree);
            return new Point3D(radius * Math.Cos(radians), y, radius * Math.Sin(radians));
        }
    }
}
