/*
 * Draws an AlignmentLine as one segment from PointMin to PointMax at Position, mapped through
 * BoardPoint and extended by LineOutOffset past each end. For example, a horizontal span of 10..30
 * with an offset of 3 is drawn 3 units beyond both ends after mapping.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 绘制线段对齐线的绘制器。
    /// </summary>
    public sealed class AlignmentLinePresenter : AlignmentPresenter<AlignmentLine>
    {
        protected override void OnRender(DrawingContext dc, AlignmentLine line)
        {
            var position = line.Position.ToDouble();
            var pointMin = line.PointMin.ToPoint();
            var pointMax = line.PointMax.ToPoint();
            var pen = this.Settings.Pen;
            var offset = this.Settings.LineOutOffset;

            if (line.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                // The offset is added after mapping, so it lengthens the line in board space
                // rather than in element coordinates.
                dc.DrawSnappedLine(pen, this.BoardPoint(pointMin.X, position) + new Vector(-offset, 0), this.BoardPoint(pointMax.X, position) + new Vector(offset, 0));
            }
            else
            {
                dc.DrawSnappedLine(pen, this.BoardPoint(position, pointMin.Y) + new Vector(0, -offset), this.BoardPoint(position, pointMax.Y) + new Vector(0, offset));
            }
        }
    }
}
