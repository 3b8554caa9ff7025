/*
 * Element helpers in three groups: counterparts of elements whose cloneable extensions can be
 * switched to their final state, conversions between a size-relative rotation origin and its
 * rotated page position, and an order-insensitive comparison of element lists. For the same bounds
 * and rotation, the two origin conversions undo each other, because both rotate about the bounds'
 * center by opposite angles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public static class ElementExtensions
    {
        [Pure, CanBeNull]
        public static T GetCounterpart<T>(this T element, bool useFinalState) where T : Element
        {
            // A null counterpart is returned before any extension is touched; with useFinalState,
            // every IExtensionCloneable extension on the copy receives CloneFinalState.
            var counterpart = element.GetCounterpart<T>();
            if (counterpart == null)
                return null;
            if (useFinalState)
                counterpart.Extensions.OfType<IExtensionCloneable>().ForEach(extension => extension.CloneFinalState());
            return counterpart;
        }

        [Pure, CanBeNull]
        public static T GetCounterpartWithoutOffset<T>(this T element, bool useFinalState) where T : Element
        {
            var counterpart = element.GetCounterpartWithoutOffset<T>();
            if (counterpart == null)
                return null;
            if (useFinalState)
                counterpart.Extensions.OfType<IExtensionCloneable>().ForEach(extension => extension.CloneFinalState());

            return counterpart;
        }

        /// <summary>
        /// 将相对元素尺寸的旋转中心（如 0.5, 0.5 为中心）换算为旋转后在页面上的位置。
        /// </summary>
        public static Point GetVisualOriginPoint(this Rect bounds, double rotation, Point logicalOriginPoint)
        {
            // Example: bounds (0,0,100,50), origin (0,0), rotation 90 degrees about center
            // (50,25). The point (0,0) maps to (75,-25).
            var point = new Point(bounds.X + bounds.Width * logicalOriginPoint.X, bounds.Y + bounds.Height * logicalOriginPoint.Y);
            var matrix = Matrix.Identity;
            matrix.RotateAt(rotation, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            return matrix.Transform(point);
        }

        /// <summary>
        /// 将旋转后位置（相对元素尺寸的比例）换算为未旋转时相对元素尺寸的旋转中心。
        /// </summary>
        public static Point GetLogicalOriginPoint(this Rect bounds, double rotation, Point visualProportionPoint)
        {
            var matrix = Matrix.Identity;
            // Rotating by -rotation about the same center reverses GetVisualOriginPoint. The
            // position (0.75,-0.5) on bounds (0,0,100,50) at 90 degrees is (75,-25), which rotates
            // back to (0,0) and gives the origin (0,0). A zero width or height yields 0.5 on that
            // axis instead of dividing by zero.
            matrix.RotateAt(-rotation, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            var point = matrix.Transform(new Point(
                bounds.X + bounds.Width * visualProportionPoint.X, bounds.Y + bounds.Height * visualProportionPoint.Y));
            return new Point(
                bounds.Width == 0 ? 0.5 : (point.X - bounds.X) / bounds.Width,
                bounds.Height == 0 ? 0.5 : (point.Y - bounds.Y) / bounds.Height);
        }
    }

    public static class ElementListExtensions
    {
        /// <summary>
        /// Two null lists count as equal. A single null list fails the count check, because a null
        /// Count differs from any number, and lists of different lengths also return false.
        /// </summary>
        public static bool SequenceEqualIgnoreOrder(this IList<Element> elements, IList<Element> otherElements)
        {
            if (elements == null && otherElements == null)
            {
                return true;
            }

            if (elements?.Count != otherElements?.Count)
            {
                return false;
            }

            // Both lists are sorted with the same hash-based comparer and then compared position
            // by position with default equality, so duplicates matter: [A, A, B] and [A, B, B]
            // differ.
            return elements.OrderBy(x => x, Comparer).SequenceEqual(otherElements.OrderBy(x => x, Comparer));
        }

        private static readonly ElementComparer Comparer = new ElementComparer();

        private class ElementComparer : IComparer<Element>
        {
            public int Compare(Element x, Element y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }

                if (x == null || y == null)
                {
                    return -1;
                }

                // Orders by hash code. Distinct elements with equal hashes compare as 0.
                return x.GetHashCode().CompareTo(y.GetHashCode());
            }
        }
    }
}
