/*
 * Holds a single IntegerPrecisePoint as alignment data; a Point argument is converted through
 * AlignerBase.PreciseFactory first. AlignmentLine.Merge folds these points into a line through
 * Union.
 */
using System.Diagnostics;
using System.Windows;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    [DebuggerDisplay("AlignmentPoint: Point={Point,nq}")]
    sealed class AlignmentPoint : AlignmentData
    {
        public AlignmentPoint(Point point)
            : this(AlignerBase.PreciseFactory.Convert(point))
        {
        }

        public AlignmentPoint(IntegerPrecisePoint point)
        {
            this.Point = point;
        }

        public IntegerPrecisePoint Point
        {
            get;
        }
    }
}
