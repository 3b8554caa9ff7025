/*
 * Geometry helpers for ink points: the Euclidean distance and direction angle between WPF Points,
 * and a point-with-width record whose + and scalar * act on X, Y and Width alike, which lets
 * weighted sums interpolate width with position.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Inks;

internal static class PointInnerExtensions
{
    /// <summary>
    /// 计算当前点到另一个点的距离。
    /// </summary>
    public static double Distance(this Point @this, Point other)
    {
        var diffPoint = @this - other;
        return Math.Sqrt(diffPoint.X * diffPoint.X + diffPoint.Y * diffPoint.Y);
    }

    /// <summary>
    /// 计算当前点到另一个点的偏移角。以度角形式表示。
    /// </summary>
    public static double GetDegreeAngleFrom(this Point @this, Point other)
    {
        // The vector runs from other to this. Atan2 yields an angle between -180 and 180 degrees,
        // so (0,1) from (0,0) gives 90.
        var vecP = @this - other;

        var radians = Math.Atan2(vecP.Y, vecP.X);
        var degree = radians * DegreeScaleFactor;

        return degree;
    }

    private const double DegreeScaleFactor = 180.0 / Math.PI;
}

/// <summary>
/// 表示具有宽度的点。
/// </summary>
internal readonly record struct PointWithWidth(Point Point, double Width)
{
    public PointWithWidth(double x, double y, double width) :
        this(new(x, y), width)
    {
    }

    public PointWithWidth(BasicPoint point) :
        this(point.X, point.Y, point.Width)
    {
    }

    public double X => Point.X;

    public double Y => Point.Y;

    public static PointWithWidth operator +(PointWithWidth left,
        PointWithWidth right)
    {
        return new(left.X + right.X, left.Y + right.Y, left.Width + right.Width);
    }

    public static PointWithWidth operator *(PointWithWidth left,
        double right)
    {
        // Scaling multiplies the width too, so a weight of 0.25 quarters both the coordinates and
        // the width.
        return new(left.X * right, left.Y * right, left.Width * right);
    }
}
