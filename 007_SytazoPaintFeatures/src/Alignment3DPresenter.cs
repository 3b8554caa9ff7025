/*
 * Draws any Alignment3DData as a single path. Its vertexes are mapped through BoardPoint, joined
 * into one polyline figure, filled with the shared translucent Brush and stroked with the shared
 * Pen.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    class Alignment3DPresenter : AlignmentPresenter<Alignment3DData>
    {
        /// <summary>
        /// Static, so every instance shares the same Pen and Brush, and assigning a new one changes
        /// every later render.
        /// </summary>
        public static Pen Pen { get; set; } = new Pen(Brushes.DodgerBlue, SnapDrawingExtensions.GetRoundDpiScaledThickness(2.0));
        public static Brush Brush { get; set; } = new SolidColorBrush(Colors.DodgerBlue) { Opacity = 0.2 };

        protected override void OnRender(DrawingContext dc, Alignment3DData data)
        {
            // An empty vertex list has no start point for the figure, so it returns before First()
            // could throw.
            if(!data.Vertexes.Any())
            {
                return;
            }

            var vertexes = data.Vertexes.Select(x => this.BoardPoint(x.X, x.Y)).ToArray();

            // Two points give an open segment, while three or more close the figure so the fill
            // covers the polygon. A single vertex yields a figure whose polyline is empty.
            var closed = vertexes.Length > 2;

            dc.DrawGeometry(Brush, Pen,
                new PathGeometry(new[]
                {
                    new PathFigure(vertexes.First(), new PathSegment[] { new PolyLineSegment(vertexes.Skip(1), true) }, closed)
                }));
        }
    }
}
