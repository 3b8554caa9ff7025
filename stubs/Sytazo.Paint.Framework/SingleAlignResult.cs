// Stand-in for Sytazo.Paint.Framework.SingleAlignResult (the maker's whiteboard framework).
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Snap result of one direction: the offset to apply and the guides that caused it.
    /// </summary>
    public class SingleAlignResult
    {
        public SingleAlignResult()
        {
        }

        public SingleAlignResult(double offset, IEnumerable<AlignmentData> alignmentData)
        {
            Offset = offset;
            IsAligned = true;
            AlignmentData.AddRange(alignmentData);
        }

        public SingleAlignResult(double offset, params AlignmentData[] alignmentData) : this(offset, (IEnumerable<AlignmentData>) alignmentData)
        {
        }

        public double Offset { get; set; }

        public bool IsAligned { get; set; }

        public AlignmentDataCollection AlignmentData { get; } = new AlignmentDataCollection();
    }
}
