/*
 * Splits alignment lines into a horizontal list and a vertical list by orientation and sorts each
 * list by the line's own ordering. Aligners then scan these sorted lists, so the order decides
 * which line wins when two lines are equally close.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace Sytazo.Paint.Features
{
    public class AlignmentLineGroup
    {
        private readonly List<AlignmentLine> _horizontalLines;

        private readonly List<AlignmentLine> _verticalLines;

        /// <summary>
        /// Skip(0) wraps the list in an iterator, so callers can only enumerate it and cannot cast
        /// it back to a List and modify it.
        /// </summary>
        public IEnumerable<AlignmentLine> HorizontalLines => _horizontalLines.Skip(0);

        public IEnumerable<AlignmentLine> VerticalLines => _verticalLines.Skip(0);

        public AlignmentLineGroup(IEnumerable<AlignmentLine> lines)
        {
            _horizontalLines = new List<AlignmentLine>();
            _verticalLines = new List<AlignmentLine>();
            foreach (var line in lines)
            {
                if (line.Orientation == Orientation.Horizontal)
                {
                    _horizontalLines.Add(line);
                }
                else if (line.Orientation == Orientation.Vertical)
                {
                    _verticalLines.Add(line);
                }
            }

            _horizontalLines.Sort();
            _verticalLines.Sort();
        }
    }
}
