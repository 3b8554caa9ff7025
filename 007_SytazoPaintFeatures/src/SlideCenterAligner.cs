/*
 * Aligns to the centre of the slide using one horizontal and one vertical line through the centre.
 * Point snapping comes from the PositionAligner base, while rectangle snapping is delegated to
 * ElementCenterAligner with these lines.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public class SlideCenterAligner : PositionAligner
    {
        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            var surfaceWidth = (int) PreciseFactory.Convert(slide.ActualWidth);
            var surfaceHeight = (int) PreciseFactory.Convert(slide.ActualHeight);
            // Integer division rounds an odd converted size down. For example, a converted width
            // of 1921 gives a centre of 960.
            var centerX = surfaceWidth / 2;
            var centerY = surfaceHeight / 2;

            var horizontalLine = new AlignmentLine(PreciseFactory.Create(0, centerY),
                PreciseFactory.Create(surfaceWidth, centerY));
            var verticalLine = new AlignmentLine(PreciseFactory.Create(centerX, 0),
                PreciseFactory.Create(centerX, surfaceHeight));

            return new AlignmentLineGroup(new[] {horizontalLine, verticalLine});
        }

        /// <summary>
        /// Passes this aligner's line group and threshold to ElementCenterAligner, so rectangles
        /// are matched the same way as against element centres.
        /// </summary>
        public override AlignResult Align(Rect bounds)
        {
            return ElementCenterAligner.Align(AlignmentLineGroup, AlignThreshold, bounds);
        }
    }
}
