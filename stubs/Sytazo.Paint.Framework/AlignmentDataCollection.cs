// Stand-in for Sytazo.Paint.Framework.AlignmentDataCollection (the maker's whiteboard framework).
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Snap guides of one direction; merging folds coinciding guides together.
    /// </summary>
    public class AlignmentDataCollection : List<AlignmentData>
    {
        /// <summary>
        /// Distance under which two guides count as one.
        /// </summary>
        public static double Threshold { get; set; } = 0.5;

        /// <summary>
        /// Adds one guide, merged into a coinciding one where possible (<paramref name="force"/> adds it even when merged).
        /// </summary>
        public void Merge(AlignmentData data, bool force)
        {
            var merged = false;
            foreach (var existing in this)
            {
                merged |= existing.Merge(data, Threshold);
            }

            if (!merged || force)
            {
                Add(data);
            }
        }

        public void Merge(IEnumerable<AlignmentData> other)
        {
            foreach (var data in other)
            {
                var merged = false;
                foreach (var existing in this)
                {
                    if (existing.Merge(data, Threshold))
                    {
                        merged = true;
                        break;
                    }
                }

                if (!merged)
                {
                    Add(data);
                }
            }
        }
    }
}
