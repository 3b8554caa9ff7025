/*
 * Provides two Alignment3DData kinds drawn by Alignment3DPresenter. An edge is stored as a
 * two-vertex list; a plane is stored as its vertex list plus a separately given center. An edge
 * reports its alignment point through AlignType: its start, its end, or otherwise the midpoint.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    [AlignmentPresenter(typeof(Alignment3DPresenter))]
    class EdgeAlignmentData : Alignment3DData
    {
        /// <summary>
        /// Start and end become the first and last vertex, which the Start and End properties read
        /// back.
        /// </summary>
        public EdgeAlignmentData(Point start, Point end, EdgeAlignType type)
            : this(new[] { start, end })
        {
            this.AlignType = type;
        }

        EdgeAlignmentData(IEnumerable<Point> vertexes)
            : base(vertexes)
        {

        }

        public Point Start
            => this.Vertexes.First();

        public Point End
            => this.Vertexes.Last();

        public EdgeAlignType AlignType
        {
            get;
        }

        public Point GetAlignPoint()
        {
            switch(this.AlignType)
            {
                case EdgeAlignType.Start:
                    return this.Start;
                case EdgeAlignType.End:
                    return this.End;
                default:
                    // Any other AlignType value gives the midpoint; for example, (0,0) to (10,4)
                    // gives (5,2).
                    return new Point((this.Start.X + this.End.X) / 2.0, (this.Start.Y + this.End.Y) / 2.0);
            }
        }
    }

    [AlignmentPresenter(typeof(Alignment3DPresenter))]
    class PlaneAlignmentData : Alignment3DData
    {
        /// <summary>
        /// Center is taken as given rather than derived from the vertices, and the presenter draws
        /// only the vertices.
        /// </summary>
        public PlaneAlignmentData(Point center, IEnumerable<Point> vertices)
            : this(vertices)
        {
            this.Center = center;
        }

        PlaneAlignmentData(IEnumerable<Point> vertices)
            : base(vertices)
        {

        }

        public Point Center
        {
            get;
        }
    }
}
