/*
 * Aligns to the four edges of the slide, built as lines from the slide's converted size. Point
 * snapping comes from the PositionAligner base, while rectangle snapping is delegated to
 * ElementBoundsAligner with these lines.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public class SlideGridAligner : PositionAligner
    {
        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            // The right and bottom lines lie at the slide's converted width and height, and the
            // top and left lines lie at 0. Each line spans the full opposite dimension.
            var boundsRight = (int) PreciseFactory.Convert(slide.ActualWidth);
            var boundsBottom = (int) PreciseFactory.Convert(slide.ActualHeight);

            var topLine = new AlignmentLine(PreciseFactory.Create(0, 0), PreciseFactory.Create(boundsRight, 0));
            var bottomLine = new AlignmentLine(PreciseFactory.Create(0, boundsBottom),
                PreciseFactory.Create(boundsRight, boundsBottom));
            var leftLine = new AlignmentLine(PreciseFactory.Create(0, 0), PreciseFactory.Create(0, boundsBottom));
            var rightLine = new AlignmentLine(PreciseFactory.Create(boundsRight, 0),
                PreciseFactory.Create(boundsRight, boundsBottom));

            return new AlignmentLineGroup(new[] {topLine, bottomLine, leftLine, rightLine});
        }

        /// <summary>
        /// Passes this aligner's edge lines and threshold to ElementBoundsAligner, so rectangle
        /// edges snap to the slide edges the way they snap to element bounds.
        /// </summary>
        public override AlignResult Align(Rect bounds)
        {
            return ElementBoundsAligner.Align(AlignmentLineGroup, AlignThreshold, bounds);
        }
    }
}
