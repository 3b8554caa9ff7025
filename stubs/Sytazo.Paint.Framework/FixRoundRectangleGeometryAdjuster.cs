// Stand-in for Sytazo.Paint.Framework.FixRoundRectangleGeometryAdjuster (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Keeps a round rectangle's corner radius at a fixed share of its size.
    /// </summary>
    public class FixRoundRectangleGeometryAdjuster
    {
        public FixRoundRectangleGeometryAdjuster(double radiusRatio)
        {
        }
    }
}
