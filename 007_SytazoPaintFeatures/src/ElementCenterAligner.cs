/*
 * Snaps a moving rectangle so that its center lines up with the center lines of other elements.
 * ComputeAlignmentsOverride takes each element's horizontal and vertical center lines, or the
 * element itself when it is a segment. It merges lines with the same orientation and position into
 * one line covering their combined extent. The static Align compares the rectangle's integer
 * center with every line, shifts the rectangle toward the nearest line under the threshold on each
 * axis, and merges matching lines with the moved rectangle's center lines. Align(Rect) feeds it
 * the group exposed by AlignmentLineGroup and the inherited AlignThreshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 图表中心对齐算法
    /// </summary>
    public class ElementCenterAligner : PositionAligner
    {
        #region Properties

        /// <summary>
        /// Exposes the base class's computed line group at internal visibility; Align(Rect) reads
        /// the group through this property.
        /// </summary>
        internal AlignmentLineGroup AlignmentLineGroup => base.AlignmentLineGroup;

        #endregion

        #region Methods

        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            // 计算左侧元素边界的中心线
            var edges = leftElements.SelectMany(GetElementAlignmentLines);
            var horizontalPairs = new Dictionary<int, (int min, int max)>();
            var verticalPairs = new Dictionary<int, (int min, int max)>();

            foreach (var line in edges)
            {
                // Position is truncated to int and used as the key. Horizontal lines go into
                // horizontalPairs with their X range, and all others go into verticalPairs with
                // their Y range. Example: center lines at Y 50 spanning X 0–20 and X 40–60 merge
                // into one range from 0 to 60.
                int position = (int)line.Position;
                if (line.Orientation == Orientation.Horizontal)
                {
                    if (horizontalPairs.TryGetValue(position, out var pair))
                    {
                        // PointMin is taken as the low end and PointMax as the high end, which
                        // holds because every line here is built with its points in ascending
                        // order.
                        var min = Math.Min(line.PointMin.X, pair.min);
                        var max = Math.Max(line.PointMax.X, pair.max);
                        horizontalPairs[position] = (min, max);
                    }
                    else
                    {
                        horizontalPairs[position] = (line.PointMin.X, line.PointMax.X);
                    }
                }
                else
                {
                    if (verticalPairs.TryGetValue(position, out var pair))
                    {
                        var min = Math.Min(line.PointMin.Y, pair.min);
                        var max = Math.Max(line.PointMax.Y, pair.max);
                        verticalPairs[position] = (min, max);
                    }
                    else
                    {
                        verticalPairs[position] = (line.PointMin.Y, line.PointMax.Y);
                    }
                }
            }

            // A position whose merged range is empty produces no line.
            var hLines = horizontalPairs
                // 去掉长度为0的线
                .Where(x => (x.Value.min != x.Value.max))
                .Select(pair => new AlignmentLine(
                    // 队形必须按 X，Y升序排序，避免后面处理困扰
                    PreciseFactory.Create(pair.Value.min, pair.Key),
                    PreciseFactory.Create(pair.Value.max, pair.Key)));

            var vLines = verticalPairs
                .Where(x => (x.Value.min != x.Value.max))
                .Select(pair => new AlignmentLine(
                    // 队形必须按 X，Y升序排序，避免后面处理困扰
                    PreciseFactory.Create(pair.Key, pair.Value.min),
                    PreciseFactory.Create(pair.Key, pair.Value.max)));

            var union = hLines.Union(vLines);
            return new AlignmentLineGroup(union);
        }

        /// <summary>
        /// Yields the center lines of one element's transformed alignment bounds, or the element's
        /// own segment when one side is zero.
        /// </summary>
        private static IEnumerable<AlignmentLine> GetElementAlignmentLines(Element element)
        {
            var bounds = element.GetTransformedAlignmentBounds();
            // An element whose bounds have any NaN or infinite component, such as Rect.Empty,
            // yields no lines.
            if (double.IsNaN(bounds.X)
                || double.IsNaN(bounds.Y)
                || double.IsNaN(bounds.Width)
                || double.IsNaN(bounds.Height)
                || double.IsInfinity(bounds.X)
                || double.IsInfinity(bounds.Y)
                || double.IsInfinity(bounds.Width)
                || double.IsInfinity(bounds.Height))
            {
                yield break; // 值无效，不添加到点集合中
            }

            // Each edge is converted and truncated on its own, so width and height come from the
            // converted edges rather than from converting Width and Height.
            var myLeft = (int)PreciseFactory.Convert(bounds.Left);
            var myTop = (int)PreciseFactory.Convert(bounds.Top);
            var myRight = (int)PreciseFactory.Convert(bounds.Right);
            var myBottom = (int)PreciseFactory.Convert(bounds.Bottom);

            var myWidth = myRight - myLeft;
            var myHeight = myBottom - myTop;

            // A zero-size element yields nothing. A zero-width element yields its vertical
            // segment, and a zero-height element yields its horizontal segment.
            if (myWidth == 0 && myHeight == 0)
            {
                yield break; // 无效跳过，因为无任何实际内容
            }
            else if (myWidth == 0)
            {
                yield return new AlignmentLine(PreciseFactory.Create(myLeft, myTop), PreciseFactory.Create(myLeft, myBottom));
            }
            else if (myHeight == 0)
            {
                yield return new AlignmentLine(PreciseFactory.Create(myLeft, myTop), PreciseFactory.Create(myRight, myTop));
            }
            else
            {
                // Integer division truncates, so Left 0 and Right 11 give centerX 5.
                var centerX = (myLeft + myRight) / 2;
                var centerY = (myTop + myBottom) / 2;

                // 中心线
                yield return new AlignmentLine(PreciseFactory.Create(myLeft, centerY), PreciseFactory.Create(myRight, centerY));
                yield return new AlignmentLine(PreciseFactory.Create(centerX, myTop), PreciseFactory.Create(centerX, myBottom));
            }
        }

        public override AlignResult Align(Rect bounds)
        {
            return Align(this.AlignmentLineGroup, AlignThreshold, bounds);
        }

        /// <summary>
        /// The rectangle's center is compared with each line, one comparison per line. The best
        /// diff starts at the threshold, a strictly smaller diff resets the list and sets the
        /// offset, and lines that tie it are appended.
        /// </summary>
        public static AlignResult Align(AlignmentLineGroup lineGroup, double threshold, Rect alignBounds)
        {
            var adjustedBounds = PreciseFactory.Convert(alignBounds);
            var alignThreshold = (int)PreciseFactory.Convert(threshold);

            var horizontalDiff = alignThreshold;
            var verticalDiff = alignThreshold;

            var verticalOffset = 0;
            var horizontalOffset = 0;

            var horizontalAlignmentLines = new List<AlignmentLine>();
            var verticalAlignmentLines = new List<AlignmentLine>();

            // 参考图表中心与区域线的对齐
            var center = PreciseFactory.Create(
                (adjustedBounds.Left + adjustedBounds.Right) / 2,
                (adjustedBounds.Top + adjustedBounds.Bottom) / 2);

            foreach (var line in lineGroup.HorizontalLines)
            {
                int position = (int)line.Position;
                var diff = Math.Abs(position - center.Y);
                if (diff < verticalDiff)
                {
                    verticalDiff = diff;
                    horizontalOffset = position - center.Y;
                    horizontalAlignmentLines.Clear();
                }

                if (diff == verticalDiff && diff < alignThreshold)
                {
                    horizontalAlignmentLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }
            }

            // Example with threshold 5: Left 0 and Right 20 give center X 10. A vertical line at
            // 12 gives a diff of 2, so verticalOffset becomes 2.
            foreach (var line in lineGroup.VerticalLines)
            {
                int position = (int)line.Position;
                var diff = Math.Abs(position - center.X);
                if (diff < horizontalDiff)
                {
                    horizontalDiff = diff;
                    verticalOffset = position - center.X;
                    verticalAlignmentLines.Clear();
                }

                if (diff == horizontalDiff && diff < alignThreshold)
                {
                    verticalAlignmentLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                }
            }

            // The shift is applied X first, then the center is recomputed from the moved bounds.
            // In the example, Left 2 and Right 22 give center X 12, so the line at 12 matches.
            var adjustedBounds2 = adjustedBounds.Offset(verticalOffset, horizontalOffset);
            var newCenter = PreciseFactory.Create(
                (adjustedBounds2.Left + adjustedBounds2.Right) / 2,
                (adjustedBounds2.Top + adjustedBounds2.Bottom) / 2);
            for (int index = 0; index < horizontalAlignmentLines.Count; index++)
            {
                AlignmentLine line = horizontalAlignmentLines[index];
                int y = (int)line.Position;
                // Only a kept line whose position equals the new center is merged through Union; a
                // tied line on the other side of the old center is left as it was.
                if (y == newCenter.Y)
                {
                    line.Union(new AlignmentLine(
                        PreciseFactory.Create(adjustedBounds2.Left, newCenter.Y),
                        PreciseFactory.Create(adjustedBounds2.Right, newCenter.Y)));
                }
            }

            for (int index = 0; index < verticalAlignmentLines.Count; index++)
            {
                AlignmentLine line = verticalAlignmentLines[index];
                int x = (int)line.Position;
                if (x == newCenter.X)
                {
                    line.Union(new AlignmentLine(
                        PreciseFactory.Create(newCenter.X, adjustedBounds2.Top),
                        PreciseFactory.Create(newCenter.X, adjustedBounds2.Bottom)));
                }
            }

            // The first SingleAlignResult carries the X shift with the vertical lines, and the
            // second carries the Y shift with the horizontal lines.
            var cmp01 = PreciseFactory.Create(verticalOffset);
            var cmp02 = PreciseFactory.Create(horizontalOffset);
            return new AlignResult(
                new SingleAlignResult(cmp01.ToDouble(), verticalAlignmentLines),
                new SingleAlignResult(cmp02.ToDouble(), horizontalAlignmentLines));
        }

        #endregion
    }
}
