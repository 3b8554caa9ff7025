// Stand-in for Sytazo.Windows.Media.RectangleExtensions (the maker's WPF library).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Sytazo.Windows.Media
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// The laid-out shape rendered to a bitmap at 96 DPI.
        /// </summary>
        public static BitmapSource ToImageSource(this Shape shape)
        {
            var width = System.Math.Max(1, (int) System.Math.Ceiling(shape.ActualWidth));
            var height = System.Math.Max(1, (int) System.Math.Ceiling(shape.ActualHeight));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(shape);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
