/*
 * Renders AlignmentBounds as an X across its rectangle. Both diagonals are mapped through
 * BoardPoint and drawn with the settings pen.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 绘制矩形对齐线的绘制器。
    /// </summary>
    public sealed class AlignmentBoundsPresenter : AlignmentPresenter<AlignmentBounds>
    {
        protected override void OnRender(DrawingContext dc, AlignmentBounds ratio)
        {
            var pen = this.Settings.Pen;
            var bounds = ratio.Bounds;

            // Draws top-left to bottom-right, then top-right to bottom-left. Corner plays no part
            // in the drawing.
            dc.DrawSnappedLine(pen, this.BoardPoint(bounds.Left, bounds.Top), this.BoardPoint(bounds.Right, bounds.Bottom));
            dc.DrawSnappedLine(pen, this.BoardPoint(bounds.Right, bounds.Top), this.BoardPoint(bounds.Left, bounds.Bottom));
        }
    }
}
