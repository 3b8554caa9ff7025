/*
 * Snaps a rectangle being resized so that its width or height equals that of an element in
 * ElementBoundsList. Align finds the element sizes closest to the target's in each dimension,
 * keeping ties. It records each match's top edge for width, or left edge for height, as an
 * AlignmentLength. The snap applies only when the given point is within the threshold of one of
 * the target's edges on that axis. The offset then says how far that edge must move to reach the
 * matched size, and the target's own edge joins the guides; otherwise that dimension's guides are
 * cleared and its offset stays 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 图表尺寸对齐算法
    /// </summary>
    public class ElementSizeAligner : LengthAligner
    {
        #region Methods

        public override AlignResult Align(Rect targetBounds, Point point)
        {
            var adjustedBounds = PreciseFactory.Convert(targetBounds);
            var adjustedPoint = PreciseFactory.Convert(point);
            var alignThreshold = (int)PreciseFactory.Convert(AlignThreshold);

            var horizontalDiff = alignThreshold;
            var verticalDiff = alignThreshold;

            var adjustedWidth = adjustedBounds.Width;
            var adjustedHeight = adjustedBounds.Height;

            var horizontalAlignmentLines = new List<AlignmentLength>();
            var verticalAlignmentLines = new List<AlignmentLength>();
            foreach (var bounds in ElementBoundsList)
            {
                // In debug mode an element with zero width or height throws here; otherwise it is
                // skipped. This check exists only in the width loop.
                if (bounds.TopLeft.Equals(bounds.TopRight) || bounds.BottomLeft.Equals(bounds.BottomRight))
                {
                    if (DebuggingProperties.IsDebug == false)
                        continue;
                    throw new System.InvalidOperationException("仅Debug下抛出，检测到当前画布存在宽或高为0的元素");
                }
                // The best diff starts at the threshold. A strictly smaller diff replaces both the
                // matched width and the guide list, and an equal diff appends to the list.
                int diff = System.Math.Abs(adjustedBounds.Width - bounds.Width);
                if (diff < horizontalDiff)
                {
                    horizontalDiff = diff;
                    adjustedWidth = bounds.Width;
                    horizontalAlignmentLines.Clear();
                    horizontalAlignmentLines.Add(new AlignmentLength(bounds.TopLeft, bounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
                else if (diff == horizontalDiff)
                {
                    horizontalAlignmentLines.Add(new AlignmentLength(bounds.TopLeft, bounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
            }
            foreach (var bounds in ElementBoundsList)
            {
                // Heights are matched the same way, using each element's left edge as the guide.
                int diff = System.Math.Abs(adjustedBounds.Height - bounds.Height);
                if (diff < verticalDiff)
                {
                    verticalDiff = diff;
                    adjustedHeight = bounds.Height;
                    verticalAlignmentLines.Clear();
                    verticalAlignmentLines.Add(new AlignmentLength(bounds.TopLeft, bounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
                else if (diff == verticalDiff)
                {
                    verticalAlignmentLines.Add(new AlignmentLength(bounds.TopLeft, bounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
            }
            int horizontalOffset = 0;
            int verticalOffset = 0;
            if (horizontalAlignmentLines.Any())
            {
                // The left edge is tested before the right. Example: a width of 100 matched to 96
                // gives an offset of 4, so moving the left edge right by 4 leaves a width of 96.
                // Near the right edge the offset is -4 instead.
                if (System.Math.Abs(adjustedBounds.Left - adjustedPoint.X) < alignThreshold)
                {
                    horizontalOffset = adjustedBounds.Width - adjustedWidth;
                    horizontalAlignmentLines.Add(new AlignmentLength(adjustedBounds.TopLeft, adjustedBounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
                else if (System.Math.Abs(adjustedBounds.Right - adjustedPoint.X) < alignThreshold)
                {
                    horizontalOffset = adjustedWidth - adjustedBounds.Width;
                    horizontalAlignmentLines.Add(new AlignmentLength(adjustedBounds.TopLeft, adjustedBounds.TopRight, AlignmentLength.BoundsDirection.Top));
                }
                else
                {
                    horizontalAlignmentLines.Clear();
                }
            }

            // Top and bottom are handled like left and right, using the matched height.
            if (verticalAlignmentLines.Any())
            {
                if (System.Math.Abs(adjustedBounds.Top - adjustedPoint.Y) < alignThreshold)
                {
                    verticalOffset = adjustedBounds.Height - adjustedHeight;
                    verticalAlignmentLines.Add(new AlignmentLength(adjustedBounds.TopLeft, adjustedBounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
                else if (System.Math.Abs(adjustedBounds.Bottom - adjustedPoint.Y) < alignThreshold)
                {
                    verticalOffset = adjustedHeight - adjustedBounds.Height;
                    verticalAlignmentLines.Add(new AlignmentLength(adjustedBounds.TopLeft, adjustedBounds.BottomLeft, AlignmentLength.BoundsDirection.Left));
                }
                else
                {
                    verticalAlignmentLines.Clear();
                }
            }

            // The first SingleAlignResult carries the X offset with the width guides, and the
            // second carries the Y offset with the height guides.
            var cmp01 = PreciseFactory.Create(horizontalOffset);
            var cmp02 = PreciseFactory.Create(verticalOffset);
            return new AlignResult(
                new SingleAlignResult(cmp01.ToDouble(), horizontalAlignmentLines),
                new SingleAlignResult(cmp02.ToDouble(), verticalAlignmentLines));
        }
        #endregion
    }
}
