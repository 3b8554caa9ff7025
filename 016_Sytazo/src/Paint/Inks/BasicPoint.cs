/*
 * Wraps an input point with width, time delta and smoothed speed, and exposes its position,
 * timestamp, pressure and half width.
 */
namespace Sytazo.Paint.Inks;

internal record BasicPoint(InkPoint InputPoint, double Width = 0, int DeltaT = 0, double SmoothSpeed = 0)
{
    public System.Windows.Point Point => InputPoint.Point;

    public double X => Point.X;

    public double Y => Point.Y;

    public int Timestamp => InputPoint.Timestamp;

    public double Pressure => InputPoint.Pressure;

    public double HalfWidth => Width / 2;
}
