/*
 * Holds the shared setup for aligners. Prepair rejects null arguments, derives AlignThreshold from
 * the slide's settings, and only then calls the PrepairCore hook that subclasses override to build
 * their own state. Both Align overloads return an AlignResult made of two fresh SingleAlignResult
 * values unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features
{
    public abstract class AlignerBase
    {
        protected internal static IntegerPreciseDoubleFactory PreciseFactory { get; } =
            new IntegerPreciseDoubleFactory(1 << 4);

        protected internal double AlignThreshold { get; set; }

        protected const double AlignTolerance = 0.0625;

        public void Prepair([NotNull] Slide slide, [NotNull] ICollection<Element> staticElements,
            [NotNull] ICollection<Element> operatingElements)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }

            if (staticElements == null)
            {
                throw new ArgumentNullException(nameof(staticElements));
            }

            if (operatingElements == null)
            {
                throw new ArgumentNullException(nameof(operatingElements));
            }

            // Divides the configured threshold by the board's content scale, so a setting of 8 on
            // a slide scaled by 2 gives 4. It is assigned before PrepairCore so that overrides can
            // already read it.
            AlignThreshold = slide.GetSettings<ThresholdBoardSettings>().AlignThreshold / Board.GetContentScale(slide);
            PrepairCore(slide, staticElements, operatingElements);
        }

        protected virtual void PrepairCore([NotNull] Slide slide, [NotNull] ICollection<Element> staticElements, [NotNull] ICollection<Element> operatingElements)
        {
        }

        public virtual AlignResult Align(Rect bounds, Point point)
        {
            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }

        public virtual AlignResult Align(Rect bounds)
        {
            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }
    }
}
