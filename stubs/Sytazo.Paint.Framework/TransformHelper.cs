// Stand-in for Sytazo.Paint.Framework.TransformHelper (the maker's whiteboard framework).
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Limits of element transforms.
    /// </summary>
    public static class TransformHelper
    {
        public static readonly DependencyProperty TransformMinimumSizeProperty = DependencyProperty.RegisterAttached(
            "TransformMinimumSize", typeof(Size), typeof(TransformHelper), new PropertyMetadata(new Size(1, 1)));

        /// <summary>
        /// The bounds, kept at or above the element's minimum transform size.
        /// </summary>
        public static Rect GetValidElementBounds(Element element, Rect bounds)
        {
            var minimum = (Size) element.GetValue(TransformMinimumSizeProperty);
            return new Rect(bounds.X, bounds.Y, Math.Max(bounds.Width, minimum.Width), Math.Max(bounds.Height, minimum.Height));
        }
    }
}
