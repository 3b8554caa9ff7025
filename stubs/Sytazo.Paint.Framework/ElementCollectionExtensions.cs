// Stand-in for Sytazo.Paint.Framework.ElementCollectionExtensions (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Helpers over a set of elements.
    /// </summary>
    public static class ElementCollectionExtensions
    {
        /// <summary>
        /// Union of the outline bounds of the elements.
        /// </summary>
        public static Rect GetOutlineExternalBounds(this IEnumerable<Element> elements, bool includeEffects = false)
        {
            var result = Rect.Empty;
            foreach (var element in elements)
            {
                result.Union(element.Outline.GetExternalBounds());
            }

            return result;
        }

        /// <summary>
        /// Transforms every element permits.
        /// </summary>
        public static PermittedTransforms GetPermittedTransform(this IEnumerable<Element> elements)
        {
            var list = elements.ToList();
            if (list.Count == 0)
            {
                return PermittedTransforms.None;
            }

            return list.Select(x => x.GetPermittedTransform()).Aggregate((a, b) => a & b);
        }

        /// <summary>
        /// The smallest size the elements may be scaled to.
        /// </summary>
        public static Size GetTransformMinimumSize(this IEnumerable<Element> elements) =>
            new Size(elements.Any() ? 1 : 0, elements.Any() ? 1 : 0);
    }
}
