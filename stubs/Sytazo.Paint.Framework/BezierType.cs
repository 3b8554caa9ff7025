// Stand-in for Sytazo.Paint.Framework.BezierType (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum BezierType
    {
        Line,
        Quadratic,
        Cubic,
        QuadraticBezier,
        CubicBezier,
    }
}
