/*
 * Snaps a moving rectangle so that its top, bottom, left or right edge lands on a guide line built
 * from the edges of other elements. ComputeAlignmentsOverride turns each usable element's
 * transformed alignment bounds into integer corner points. It joins points that share a Y into one
 * horizontal line and points that share an X into one vertical line, each running from the lowest
 * to the highest coordinate seen. Align(Rect) runs the static Align against the group exposed by
 * AlignmentLineGroup, using the inherited AlignThreshold. The static Align picks the nearest line
 * under the threshold on each axis, moves the rectangle onto it, and reports the shift together
 * with the matching guide lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 图表边界对齐算法
    /// </summary>
    public class ElementBoundsAligner : PositionAligner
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
            // Distinct drops corners that touching elements share; duplicates would not change the
            // min/max ranges built below.
            var points = leftElements
                // 计算每个元素的边界  
                .SelectMany(GetElementAlignmentPoints)
                  // 去重
                .Distinct();

            // Keyed by Y, each entry holds the smallest and largest X of the points on that row;
            // verticalPairs holds the same keyed by X. Example: points (0,0), (10,0) and (30,0)
            // give horizontalPairs[0] = (0,30).
            var horizontalPairs = new Dictionary<int, (int min, int max)>();
            var verticalPairs = new Dictionary<int, (int min, int max)>();

            foreach (var point in points)
            {
                // The first point at a key starts a zero-length range, and each later point on the
                // same row only widens it.
                if (horizontalPairs.TryGetValue(point.Y, out var pair))
                {
                    var min = Math.Min(point.X, pair.min);
                    var max = Math.Max(point.X, pair.max);
                    horizontalPairs[point.Y] = (min, max);
                }
                else
                {
                    horizontalPairs[point.Y] = (point.X, point.X);
                }

                if (verticalPairs.TryGetValue(point.X, out pair))
                {
                    var min = Math.Min(point.Y, pair.min);
                    var max = Math.Max(point.Y, pair.max);
                    verticalPairs[point.X] = (min, max);
                }
                else
                {
                    verticalPairs[point.X] = (point.Y, point.Y);
                }
            }

            // A row reached by a single distinct point keeps min equal to max, so it produces no
            // line.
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

            // LINQ Union also removes lines that compare equal, so each line appears once in the
            // group.
            var union = hLines.Union(vLines);
            return new AlignmentLineGroup(union);
        }

        /// <summary>
        /// Yields the integer corner points of one element's transformed alignment bounds, with
        /// fewer points when a side collapses.
        /// </summary>
        private static IEnumerable<IntegerPrecisePoint> GetElementAlignmentPoints(Element element)
        {
            var bounds = element.GetTransformedAlignmentBounds();
            // An element whose bounds have any NaN or infinite component contributes no points;
            // for example, WPF's Rect.Empty has infinite X, Y, Width and Height.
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

            var myBounds = PreciseFactory.Convert(bounds);

            // A zero size gives one point and a zero width gives both ends of the left edge.
            // Height is tested with Nearly.Equals(…, 0, 1) rather than the exact test used for
            // width, and such a height gives both ends of the top edge. Otherwise all four corners
            // are returned, clockwise from the top-left.
            if (myBounds.Width == 0 && myBounds.Height == 0)
            {
                yield return PreciseFactory.Create(myBounds.Left, myBounds.Top);
            }
            else if (myBounds.Width == 0)
            {
                yield return PreciseFactory.Create(myBounds.Left, myBounds.Top);
                yield return PreciseFactory.Create(myBounds.Left, myBounds.Bottom);
            }
            else if (Nearly.Equals(myBounds.Height, 0, 1))
            {
                yield return PreciseFactory.Create(myBounds.Left, myBounds.Top);
                yield return PreciseFactory.Create(myBounds.Right, myBounds.Top);
            }
            else
            {
                yield return PreciseFactory.Create(myBounds.Left, myBounds.Top);
                yield return PreciseFactory.Create(myBounds.Right, myBounds.Top);
                yield return PreciseFactory.Create(myBounds.Right, myBounds.Bottom);
                yield return PreciseFactory.Create(myBounds.Left, myBounds.Bottom);
            }
        }

        public override AlignResult Align(Rect bounds)
        {
            return Align(this.AlignmentLineGroup, AlignThreshold, bounds);
        }

        /// <summary>
        /// Horizontal lines are matched against top and bottom and fill verticalDiff,
        /// horizontalOffset (the Y shift) and horizontalAlignmentLines. Vertical lines are matched
        /// against left and right and fill horizontalDiff, verticalOffset (the X shift) and
        /// verticalAlignmentLines.
        /// </summary>
        public static AlignResult Align(AlignmentLineGroup lineGroup, double threshold, Rect alignBounds)
        {
            var adjustedBounds = PreciseFactory.Convert(alignBounds);
            var alignThreshold = (int)PreciseFactory.Convert(threshold);

            // Both best differences start at the threshold, so a line at the threshold distance or
            // farther never sets an offset, and both offsets stay 0 when no line qualifies.
            var horizontalDiff = alignThreshold;
            var verticalDiff = alignThreshold;

            var verticalOffset = 0;
            var horizontalOffset = 0;

            var horizontalAlignmentLines = new List<AlignmentLine>();
            var verticalAlignmentLines = new List<AlignmentLine>();

            // Each horizontal line is tested against the top edge, then the bottom edge. Example
            // with threshold 5, Top 12 and Bottom 40: a line at Y 10 gives a top diff of 2, so
            // horizontalOffset becomes -2 and the list restarts with this line; the bottom diff of
            // 30 is ignored.
            foreach (var line in lineGroup.HorizontalLines)
            {
                int position = (int)line.Position;
                int diff;
                // top与当前line匹配
                {
                    diff = Math.Abs(position - adjustedBounds.Top);
                    if (diff < verticalDiff)
                    {
                        verticalDiff = diff;
                        // 计算偏移量
                        horizontalOffset = position - adjustedBounds.Top;
                        // 重置线集合
                        horizontalAlignmentLines.Clear();
                    }

                    // Only a strictly smaller diff replaces the offset, so the first line found at
                    // the best distance decides the shift. Lines that tie it are still collected,
                    // including the line that has just set it.
                    if (diff == verticalDiff && diff < alignThreshold)
                    {
                        horizontalAlignmentLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                    }
                }
                // bottom与当前line匹配
                {
                    diff = Math.Abs(position - adjustedBounds.Bottom);
                    if (diff < verticalDiff)
                    {
                        verticalDiff = diff;
                        // 计算偏移量
                        horizontalOffset = position - adjustedBounds.Bottom;
                        // 重置线集合
                        horizontalAlignmentLines.Clear();
                    }
                    if (diff == verticalDiff && diff < alignThreshold)
                    {
                        horizontalAlignmentLines.Add(new AlignmentLine(line.PointMin, line.PointMax));

                    }
                }
            }


            // The same scan runs for vertical lines against the left and right edges.
            foreach (var line in lineGroup.VerticalLines)
            {
                int position = (int)line.Position;
                int diff;

                {
                    diff = Math.Abs(position - adjustedBounds.Left);
                    if (diff < horizontalDiff)
                    {
                        horizontalDiff = diff;
                        verticalOffset = position - adjustedBounds.Left;
                        verticalAlignmentLines.Clear();
                    }
                    if (diff == horizontalDiff && diff < alignThreshold)
                    {
                        verticalAlignmentLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                    }
                }

                {
                    diff = Math.Abs(position - adjustedBounds.Right);
                    if (diff < horizontalDiff)
                    {
                        horizontalDiff = diff;
                        verticalOffset = position - adjustedBounds.Right;
                        verticalAlignmentLines.Clear();
                    }
                    if (diff == horizontalDiff && diff < alignThreshold)
                    {
                        verticalAlignmentLines.Add(new AlignmentLine(line.PointMin, line.PointMax));
                    }
                }
            }

            // 将区域偏移至与参考线重合
            adjustedBounds = adjustedBounds.Offset(verticalOffset, horizontalOffset);

            // The bounds were shifted by X first, then Y. A kept line whose position now equals
            // the moved top or bottom is merged through Union with that edge. A tied line from the
            // opposite edge may match neither. Example: Top 8 and a line at 10 give +2, and Bottom
            // 30 and a line at 28 tie at 2; after the move Bottom is 32, so the line at 28 gets no
            // Union.
            for (int index = 0; index < horizontalAlignmentLines.Count; index++)
            {
                AlignmentLine line = horizontalAlignmentLines[index];

                int y = (int)line.Position;
                if (y == adjustedBounds.Top)
                {
                    line.Union(new AlignmentLine(PreciseFactory.Create(adjustedBounds.Left, adjustedBounds.Top), PreciseFactory.Create(adjustedBounds.Right, adjustedBounds.Top)));
                }
                else if (y == adjustedBounds.Bottom)
                {
                    line.Union(new AlignmentLine(PreciseFactory.Create(adjustedBounds.Left, adjustedBounds.Bottom), PreciseFactory.Create(adjustedBounds.Right, adjustedBounds.Bottom)));
                }
            }

            // Union is applied to the copies made when lines were collected, never to the group's
            // own lines.
            for (int index = 0; index < verticalAlignmentLines.Count; index++)
            {
                AlignmentLine line = verticalAlignmentLines[index];

                int x = (int)line.Position;
                if (x == adjustedBounds.Left)
                {
                    line.Union(new AlignmentLine(PreciseFactory.Create(adjustedBounds.Left, adjustedBounds.Top), PreciseFactory.Create(adjustedBounds.Left, adjustedBounds.Bottom)));
                }
                else if (x == adjustedBounds.Right)
                {
                    line.Union(new AlignmentLine(PreciseFactory.Create(adjustedBounds.Right, adjustedBounds.Top), PreciseFactory.Create(adjustedBounds.Right, adjustedBounds.Bottom)));
                }
            }

            // Offsets go back to doubles through PreciseFactory. The first SingleAlignResult
            // carries the X shift with the vertical guides, and the second carries the Y shift
            // with the horizontal guides.
            var cmp01 = PreciseFactory.Create(verticalOffset);
            var cmp02 = PreciseFactory.Create(horizontalOffset);
            return new AlignResult(
                new SingleAlignResult(cmp01.ToDouble(), verticalAlignmentLines),
                new SingleAlignResult(cmp02.ToDouble(), horizontalAlignmentLines));
        }
        #endregion
    }
}
