/*
 * Draws an AlignmentLength as a dimension mark. A line parallel to the span is pushed EndLength to
 * the outer side, a tick at each end runs from twice that offset back to the measured point, and
 * two short strokes at each end form an arrowhead. Points are mapped through BoardPoint first, and
 * every offset is added afterwards, so EndLength applies in the mapped space.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 绘制长度对齐线的绘制器。
    /// </summary>
    public sealed class AlignmentLengthPresenter : AlignmentPresenter<AlignmentLength>
    {
        protected override void OnRender(DrawingContext dc, AlignmentLength line)
        {
            var position = line.Position.ToDouble();
            var pointMin = line.PointMin.ToPoint();
            var pointMax = line.PointMax.ToPoint();
            var pen = this.Settings.Pen;
            var endLength = this.Settings.EndLength;
            // Left and Top lie on the negative side, so the mark moves toward smaller coordinates.
            // For example, EndLength 4 with Top gives an offset of -4, which lifts the mark 4
            // units above the span.
            var offset = line.Direction == AlignmentLength.BoundsDirection.Left || line.Direction == AlignmentLength.BoundsDirection.Top ? -endLength : endLength;

            if (line.Direction == AlignmentLength.BoundsDirection.Top || line.Direction == AlignmentLength.BoundsDirection.Bottom)
            {
                var p1 = this.BoardPoint(pointMin.X, position);
                var p2 = this.BoardPoint(pointMax.X, position);

                dc.DrawSnappedLine(pen, p1 + new Vector(0, offset), p2 + new Vector(0, offset));

                // The tick crosses the mark, running from twice the offset back to p1 itself.
                dc.DrawSnappedLine(pen, p1 + new Vector(0, offset + offset), p1);
                // Two strokes leave the mark's end and run EndLength inward, one to each side of
                // the mark, forming an arrowhead at p1.
                dc.DrawLine(pen, p1 + new Vector(0, offset), p1 + new Vector(endLength, offset + offset));
                dc.DrawLine(pen, p1 + new Vector(0, offset), p1 + new Vector(endLength, 0));

                // The p2 end mirrors p1, using -EndLength so its arrowhead points outward the
                // other way.
                dc.DrawSnappedLine(pen, p2 + new Vector(0, offset + offset), p2);
                dc.DrawLine(pen, p2 + new Vector(0, offset), p2 + new Vector(-endLength, offset + offset));
                dc.DrawLine(pen, p2 + new Vector(0, offset), p2 + new Vector(-endLength, 0));
            }
            else
            {
                // Repeats the same drawing with the X and Y axes swapped.
                var p1 = this.BoardPoint(position, pointMin.Y);
                var p2 = this.BoardPoint(position, pointMax.Y);

                dc.DrawSnappedLine(pen, p1 + new Vector(offset, 0), p2 + new Vector(offset, 0));

                dc.DrawSnappedLine(pen, p1 + new Vector(offset + offset, 0), p1);
                dc.DrawLine(pen, p1 + new Vector(offset, 0), p1 + new Vector(offset + offset, endLength));
                dc.DrawLine(pen, p1 + new Vector(offset, 0), p1 + new Vector(0, endLength));

                dc.DrawSnappedLine(pen, p2 + new Vector(offset + offset, 0), p2);
                dc.DrawLine(pen, p2 + new Vector(offset, 0), p2 + new Vector(offset + offset, -endLength));
                dc.DrawLine(pen, p2 + new Vector(offset, 0), p2 + new Vector(0, -endLength));
            }
        }
    }
}
