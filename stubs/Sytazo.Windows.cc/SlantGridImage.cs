// Stand-in for Sytazo.Windows.SlantGridImage (the maker's WPF library).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Windows
{
    /// <summary>
    /// An image drawn as a slanted nine-grid that stretches with the element.
    /// </summary>
    public class SlantGridImage : Image
    {
        public SlantGridImage(BitmapSource image, Thickness imageThickness)
        {
            Source = image;
            Stretch = Stretch.Fill;
        }
    }
}
