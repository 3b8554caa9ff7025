/*
 * Immutable holder for an origin, a start and an end point of a line, all set once by the
 * constructor and exposed through get-only properties.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    using System.Windows;
    using Sytazo.Diagnostics.Annotations;
    using Sytazo.Paint.Framework;

    public class LinePoints
    {
        #region Properties
        public Point OriginPoint { get; }

        public Point StartPoint { get; }

        public Point EndPoint { get; }

        #endregion

        #region Constructors
        public LinePoints(Point originPoint, Point startPoint, Point endPoint)
        {
            this.OriginPoint = originPoint;
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
        }

        #endregion
    }
}
