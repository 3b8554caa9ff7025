/*
 * Draws an AlignmentSpacing as a dimension across the gap. A line joins the two edges at the
 * Center coordinate, each end gets a tick EndLength to either side, and arrow strokes point
 * outward to each edge. Horizontal spacing spans Left to Right at Center Y; vertical spacing spans
 * Top to Bottom at Center X.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public sealed class AlignmentSpacingPresenter : AlignmentPresenter<AlignmentSpacing>
    {
        protected override void OnRender(DrawingContext dc, AlignmentSpacing bounds)
        {
            var brush = this.Settings.Pen;
            var endLength = this.Settings.EndLength;

            if(bounds.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                var p1 = this.BoardPoint(bounds.Left.ToDouble(), bounds.Center.GetY().ToDouble());
                var p2 = this.BoardPoint(bounds.Right.ToDouble(), bounds.Center.GetY().ToDouble());

                // Each tick spans 2 × EndLength across the line at one edge.
                dc.DrawSnappedLine(brush, p1 + new Vector(0, -endLength), p1 + new Vector(0, endLength));
                dc.DrawSnappedLine(brush, p2 + new Vector(0, -endLength), p2 + new Vector(0, endLength));
                dc.DrawSnappedLine(brush, p1, p2);

                // Two 45° strokes leave p1 heading inward, EndLength on each axis, forming an
                // arrowhead at p1; p2 mirrors them with negative X.
                dc.DrawLine(brush, p1, p1 + new Vector(endLength, -endLength));
                dc.DrawLine(brush, p1, p1 + new Vector(endLength, endLength));

                dc.DrawLine(brush, p2, p2 + new Vector(-endLength, -endLength));
                dc.DrawLine(brush, p2, p2 + new Vector(-endLength, endLength));
            }
            else
            {
                // Uses the same layout with axes swapped: ticks run horizontally and the
                // arrowheads point up at Top and down at Bottom.
                var p1 = this.BoardPoint(bounds.Center.GetX().ToDouble(), bounds.Top.ToDouble());
                var p2 = this.BoardPoint(bounds.Center.GetX().ToDouble(), bounds.Bottom.ToDouble());

                dc.DrawSnappedLine(brush, p1 + new Vector(-endLength, 0), p1 + new Vector(endLength, 0));
                dc.DrawSnappedLine(brush, p2 + new Vector(-endLength, 0), p2 + new Vector(endLength, 0));
                dc.DrawSnappedLine(brush, p1, p2);

                dc.DrawLine(brush, p1, p1 + new Vector(-endLength, endLength));
                dc.DrawLine(brush, p1, p1 + new Vector(endLength, endLength));

                dc.DrawLine(brush, p2, p2 + new Vector(-endLength, -endLength));
                dc.DrawLine(brush, p2, p2 + new Vector(endLength, -endLength));
            }
        }
    }
}
