/*
 * Snaps a resize so that the single moving element keeps its own aspect ratio. Preparation enables
 * it only when exactly one element is moving and its rotation is a multiple of 90 degrees. The
 * ratio comes from IAlignmentSelfAspectRatio when the element provides one. Align works out the
 * width or height the ratio implies and corrects only the axis whose dragged edge is at the point.
 * It returns the size delta and edge-length markers to draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features
{
    public sealed class SelfSizeAligner : AlignerBase
    {
        private Element _element;

        /// <summary>
        /// This field is not reset when the element gives no ratio, so it keeps the value from an
        /// earlier preparation. The default 0×0 size gives NaN guesses that never pass the
        /// threshold checks.
        /// </summary>
        private Size _aspectRatio;

        protected override void PrepairCore(Slide slide, ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            // With zero or several moving elements, _element stays null and Align returns empty
            // results.
            _element = operatingElements.Count == 1 ? operatingElements.First() : null;
            if (_element == null)
            {
                return;
            }

            // 旋转角度不是 90 度整数倍时, 不参与对齐
            if (System.Math.Abs(_element.Rotation % 90) > 0.1)
            {
                _element = null;
                return;
            }

            var element = _element as IAlignmentSelfAspectRatio;
            var ratio = element?.SelfAspectRatio;
            if (ratio.HasValue)
            {
                _aspectRatio = ratio.Value;
            }
        }


        /// <summary>
        /// The point is the dragged handle. Its coordinates decide which edge the correction moves
        /// and the sign of the delta.
        /// </summary>
        public override AlignResult Align(Rect bounds, Point point)
        {
            if (_element == null)
            {
                return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
            }

            var widthThreshold = AlignThreshold;
            var heightThreshold = AlignThreshold;

            var targetWidth = bounds.Width;
            var targetHeight = bounds.Height;
            var fixHorizontal = false;
            var fixVertical = false;

            // If the ratio implies a taller box than the current one, the height is corrected
            // upward. Otherwise the width is corrected instead. For example, with a 4:3 ratio,
            // bounds of 100×70, a threshold of 8 and a tolerance of 1, the guessed height is 75
            // and the difference of 5 is within 7, so the target height becomes 75.
            var guessSolutionHeight = bounds.Width * _aspectRatio.Height / _aspectRatio.Width;
            if (guessSolutionHeight > bounds.Height)
            {
                // This branch accepts a difference equal to threshold minus tolerance (<=), while
                // the width branch requires it to be strictly smaller (<).
                if ((Math.Abs(bounds.Height - guessSolutionHeight)) <= (widthThreshold - AlignTolerance))
                {
                    targetHeight = guessSolutionHeight;
                    fixVertical = true;
                }
            }
            else
            {
                var guessSolutionWidth = bounds.Height * _aspectRatio.Width / _aspectRatio.Height;
                if (Math.Abs(bounds.Width - guessSolutionWidth) < (heightThreshold - AlignTolerance))
                {
                    targetWidth = guessSolutionWidth;
                    fixHorizontal = true;
                }
            }

            var deltaX = 0d;
            var deltaY = 0d;

            // A correction counts only when the handle sits on the left or right edge. Dragging
            // the left edge moves that edge outward, so the delta is the width minus the target
            // width (negative when growing). Dragging the right edge gives the target width minus
            // the width.
            if (Nearly.Equals(bounds.Left, point.X, AlignThreshold))
            {
                if (fixHorizontal)
                {
                    deltaX = bounds.Width - targetWidth;
                }
            }
            else if (Nearly.Equals(bounds.Right, point.X, AlignThreshold))
            {
                if (fixHorizontal)
                {
                    deltaX = targetWidth - bounds.Width;
                }
            }
            else
            {
                fixHorizontal = false;
            }

            // The same rule applies vertically. In the 4:3 example, a handle on the bottom edge
            // gives deltaY = 75 − 70 = 5.
            if (Nearly.Equals(bounds.Top, point.Y, AlignThreshold))
            {
                if (fixVertical)
                {
                    deltaY = bounds.Height - targetHeight;
                }
            }
            else if (Nearly.Equals(bounds.Bottom, point.Y, AlignThreshold))
            {
                if (fixVertical)
                {
                    deltaY = targetHeight - bounds.Height;
                }
            }
            else
            {
                fixVertical = false;
            }

            var leftAlignmentLine = new AlignmentLength[1];
            var topAlignmentLine = new AlignmentLength[1];

            // If either axis was corrected, both results carry the right-edge and top-edge length
            // markers. If neither was, both carry empty arrays.
            var fixTSuccess = fixHorizontal || fixVertical;

            if (fixTSuccess)
            {
                leftAlignmentLine[0] = new AlignmentLength(bounds.TopRight, bounds.BottomRight,
                    AlignmentLength.BoundsDirection.Right);
                topAlignmentLine[0] =
                    new AlignmentLength(bounds.TopLeft, bounds.TopRight, AlignmentLength.BoundsDirection.Top);
            }


            leftAlignmentLine = leftAlignmentLine.Any(x => x == null) || !fixTSuccess
                ? new AlignmentLength[] { }
                : leftAlignmentLine;
            topAlignmentLine = topAlignmentLine.Any(x => x == null) || !fixTSuccess
                ? new AlignmentLength[] { }
                : topAlignmentLine;

            return new AlignResult(new SingleAlignResult(deltaX, leftAlignmentLine),
                new SingleAlignResult(deltaY, topAlignmentLine));
        }
    }
}
