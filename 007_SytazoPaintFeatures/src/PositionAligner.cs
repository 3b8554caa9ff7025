/*
 * Base class for aligners that snap a point to fixed horizontal and vertical lines. During
 * preparation a subclass builds a line group from the visible, hit-testable static elements. Align
 * then converts the inputs with PreciseFactory to integers and, for each axis, picks the line
 * nearest the point that is strictly closer than the threshold. It returns the line's offset from
 * the point along with a copy of that line to draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public abstract class PositionAligner : AlignerBase
    {
        protected AlignmentLineGroup AlignmentLineGroup { get; private set; }

        /// <summary>
        /// Sealed, so subclasses take part only through ComputeAlignmentsOverride. Hidden elements
        /// and elements that are not hit-test visible are never alignment targets.
        /// </summary>
        protected sealed override void PrepairCore(Slide slide, ICollection<Element> staticElements, ICollection<Element> operatingElements)
        {
            AlignmentLineGroup = ComputeAlignmentsOverride(slide, staticElements.Where(x => x.IsVisible && x.IsHitTestVisible));
        }

        /// <summary>
        /// By default no lines are produced, so Align reports zero offsets and draws nothing.
        /// </summary>
        protected virtual AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            return new AlignmentLineGroup(Enumerable.Empty<AlignmentLine>());
        }

        /// <summary>
        /// Each minimum delta starts at the threshold and the comparisons are strict, so a line
        /// exactly at the threshold distance does not snap. For example, with a threshold of 8, a
        /// point Y of 100 and horizontal lines at 94 and 105, the deltas are 6 and 5, so 105 wins
        /// and the vertical offset is +5.
        /// </summary>
        public sealed override AlignResult Align(Rect bounds, Point point)
        {
            var intBoundsLeft = (int) PreciseFactory.Convert(bounds.Left);
            var intBoundsTop = (int) PreciseFactory.Convert(bounds.Top);
            var intBoundsRight = (int) PreciseFactory.Convert(bounds.Right);
            var intBoundsBottom = (int) PreciseFactory.Convert(bounds.Bottom);
            var intPointX = (int) PreciseFactory.Convert(point.X);
            var intPointY = (int) PreciseFactory.Convert(point.Y);
            var intThreshold = (int) PreciseFactory.Convert(AlignThreshold);
            var minDeltaX = intThreshold;
            var minDeltaY = intThreshold;
            var minX = intPointX;
            var minY = intPointY;
            AlignmentLine y = null;
            AlignmentLine x = null;

            foreach (var line in AlignmentLineGroup.HorizontalLines)
            {
                var intY = (int) line.Position;
                var deltaY = Math.Abs(intY - intPointY);
                if (deltaY < minDeltaY)
                {
                    minDeltaY = deltaY;
                    minY = intY;
                    y = new AlignmentLine(line.PointMin, line.PointMax);
                }
            }

            foreach (var line in AlignmentLineGroup.VerticalLines)
            {
                var intX = (int) line.Position;
                var deltaX = Math.Abs(intX - intPointX);
                if (deltaX < minDeltaX)
                {
                    minDeltaX = deltaX;
                    minX = intX;
                    x = new AlignmentLine(line.PointMin, line.PointMax);
                }
            }

            // When both the top and the bottom of the bounds are within the threshold of the
            // point, the bounds are thinner than the snap range around the point, so the vertical
            // snap is cancelled and the Y offset becomes 0.
            if (Math.Abs(intBoundsTop - intPointY) < intThreshold
                && Math.Abs(intBoundsBottom - intPointY) < intThreshold)
            {
                minY = intPointY;
                y = null;
            }

            if (Math.Abs(intBoundsLeft - intPointX) < intThreshold
                && Math.Abs(intBoundsRight - intPointX) < intThreshold)
            {
                minX = intPointX;
                x = null;
            }

            // Offsets are target minus point in integer units. PreciseFactory.Create turns them
            // back into the result values.
            var offsetX = PreciseFactory.Create(minX - intPointX);
            var offsetY = PreciseFactory.Create(minY - intPointY);
            // The horizontal result holds the X offset and the vertical line it snapped to, while
            // the vertical result holds the Y offset and the horizontal line.
            var horizontal = new SingleAlignResult(offsetX.ToDouble(),
                x != null ? new AlignmentLine[] {x} : Enumerable.Empty<AlignmentLine>());
            var offsetYNumber = offsetY.ToDouble();
            var vertical = new SingleAlignResult(offsetYNumber,
                y != null ? new AlignmentLine[] {y} : Enumerable.Empty<AlignmentLine>());

            var result = new AlignResult(horizontal, vertical);
            result.SetApplyMethod<Point>((r, p) => p + r.Offset);
            return result;
        }
    }
}
