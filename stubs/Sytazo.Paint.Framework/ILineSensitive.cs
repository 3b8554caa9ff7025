// Stand-in for Sytazo.Paint.Framework.ILineSensitive (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// An element drawn as a line, whose rotation origin can sit on the line.
    /// </summary>
    public interface ILineSensitive
    {
        bool IsLine();

        bool IsOriginPointOnLine();

        bool IsCurrentOriginPointOnLine { get; set; }

        double LineOriginPointScaleOfLength { get; set; }

        Point OriginPointAtSlideCoordinate { get; set; }

        double GetOriginScale();

        Point GetOriginPoint(double scale);
    }
}
