// Stand-in for Sytazo.Paint.Framework.AlignResult (the maker's whiteboard framework).
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Snap result in both directions, and how to apply it to the snapped value.
    /// </summary>
    public class AlignResult
    {
        private Delegate? _apply;

        public AlignResult(SingleAlignResult horizontal, SingleAlignResult vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        public SingleAlignResult Horizontal { get; }

        public SingleAlignResult Vertical { get; }

        public bool IsAligned => Horizontal.IsAligned || Vertical.IsAligned;

        public Vector Offset => new Vector(Horizontal.Offset, Vertical.Offset);

        public void SetApplyMethod<T>(Func<AlignResult, T, T> apply) => _apply = apply;

        /// <summary>
        /// The value snapped by this result; unchanged when no apply method of that type is set.
        /// </summary>
        public T Apply<T>(T value) => _apply is Func<AlignResult, T, T> apply ? apply(this, value) : value;
    }
}
