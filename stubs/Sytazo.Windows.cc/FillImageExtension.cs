// Stand-in for Sytazo.Windows.FillImageExtension (the maker's WPF library).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Sytazo.Windows
{
    /// <summary>
    /// Nine-grid image brushes for frames.
    /// </summary>
    public static class FillImageExtension
    {
        public static Brush CreateAttachedBrush(Rectangle target, BitmapSource image, Thickness imageThickness) =>
            new ImageBrush(image) { Stretch = Stretch.Fill };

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
