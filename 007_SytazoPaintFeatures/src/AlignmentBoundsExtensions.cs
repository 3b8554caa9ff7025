/*
 * Resolves the rectangle an element aligns by. Elements implementing IAlignmentBounds supply their
 * own through GetAlignmentBounds, and every other element falls back to the external bounds of its
 * outline.
 */
using System;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    static class AlignmentBoundsExtensions
    {
        internal static Rect GetTransformedAlignmentBounds([NotNull] this Element element)
            => element is IAlignmentBounds alignTarget
            ? GetTransformedAlignmentBounds(alignTarget)
            : element.Outline.GetExternalBounds(false);

        /// <summary>
        /// Accepts only an IAlignmentBounds that is also an Element. Null throws
        /// ArgumentNullException and any other type throws ArgumentException, both before any
        /// bounds are read.
        /// </summary>
        internal static Rect GetTransformedAlignmentBounds([NotNull] this IAlignmentBounds alignTarget)
        {
            if (alignTarget == null)
            {
                throw new ArgumentNullException(nameof(alignTarget));
            }

            if (!(alignTarget is Element element))
            {
                throw new ArgumentException($"{nameof(alignTarget)} must be convertable to {nameof(Element)}.", nameof(alignTarget));
            }

            return alignTarget.GetAlignmentBounds();
        }
    }
}
