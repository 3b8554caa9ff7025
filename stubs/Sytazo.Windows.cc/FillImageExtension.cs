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
    }
}
