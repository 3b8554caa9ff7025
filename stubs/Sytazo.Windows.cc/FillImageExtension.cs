// Stand-in for Sytazo.Windows.FillImageExtension (the maker's WPF library).
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows
{
    public static class FillImageExtension
    {
        /// <summary>
        /// A brush painting <paramref name="source"/> stretched over the element, or
        /// <paramref name="background"/> without an image; the edge insets are not kept.
        /// </summary>
        public static Brush CreateAttachedBrush(FrameworkElement target, ImageSource source, Thickness edge, Brush background)
        {
            return source == null ? background : new ImageBrush(source) { Stretch = Stretch.Fill };
        }
    }
}
