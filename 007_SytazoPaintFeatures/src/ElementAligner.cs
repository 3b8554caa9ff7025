/*
 * Combines a bounds aligner and a center aligner into one snapping step. ComputeAlignmentsOverride
 * prepares both from the same elements, caches each AlignmentLineGroup and hands the bounds group
 * back to the base class. Align reads those cached groups, so it has to run after that call, and
 * it chooses between the bounds result and the center result separately for each axis.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public class ElementAligner : PositionAligner
    {
        private readonly ElementBoundsAligner _boundsAligner;
        private readonly ElementCenterAligner _centerAligner;

        private AlignmentLineGroup _boundsGroup;
        private AlignmentLineGroup _centerGroup;

        public ElementAligner()
        {
            _boundsAligner = new ElementBoundsAligner();
            _centerAligner = new ElementCenterAligner();
        }

        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            // Materializes the sequence once, reusing it when it is already an array, because both
            // Prepair calls below take it. Each aligner is given an empty set of operating
            // elements.
            var elements = leftElements as Element[] ?? leftElements.ToArray();
            _boundsAligner.Prepair(slide, elements, new Element[0]);
            _centerAligner.Prepair(slide, elements, new Element[0]);
            _boundsGroup = _boundsAligner.AlignmentLineGroup;
            _centerGroup = _centerAligner.AlignmentLineGroup;
            return _boundsGroup;
        }

        public override AlignResult Align(Rect bounds)
        {
            var boundsResult = ElementBoundsAligner.Align(_boundsGroup, AlignThreshold, bounds);
            var centerResult = ElementCenterAligner.Align(_centerGroup, AlignThreshold, bounds);
            var horizontalresult = boundsResult.Horizontal;
            var verticalresult = boundsResult.Vertical;
            // Because && binds tighter than ||, the center result wins when it aligns and either
            // the bounds result does not, or both align and bounds has no more AlignmentData
            // entries. For example, bounds 2 against center 3 picks center, bounds 3 against
            // center 1 keeps bounds, and a tie goes to center.
            if (boundsResult.Horizontal.IsAligned && centerResult.Horizontal.IsAligned &&
                boundsResult.Horizontal.AlignmentData.Count <= centerResult.Horizontal.AlignmentData.Count ||
                !boundsResult.Horizontal.IsAligned && centerResult.Horizontal.IsAligned)
            {
                horizontalresult = centerResult.Horizontal;
            }

            // Applies the same choice to the vertical axis.
            if (boundsResult.Vertical.IsAligned && centerResult.Vertical.IsAligned &&
                boundsResult.Vertical.AlignmentData.Count <= centerResult.Vertical.AlignmentData.Count ||
                !boundsResult.Vertical.IsAligned && centerResult.Vertical.IsAligned)
            {
                verticalresult = centerResult.Vertical;
            }

            return new AlignResult(horizontalresult, verticalresult);
        }
    }
}
