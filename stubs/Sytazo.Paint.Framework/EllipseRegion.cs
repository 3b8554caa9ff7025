// Stand-in for Sytazo.Paint.Framework.EllipseRegion (the maker's whiteboard framework).
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Framework
{
    public class EllipseRegion : Region
    {
        public EllipseRegion(double centerX, double centerY, double radiusX, double radiusY)
        {
            CenterX = centerX;
            CenterY = centerY;
            RadiusX = radiusX;
            RadiusY = radiusY;
        }

        public double CenterX { get; }

        public double CenterY { get; }

        public double RadiusX { get; }

        public double RadiusY { get; }
    }
}
