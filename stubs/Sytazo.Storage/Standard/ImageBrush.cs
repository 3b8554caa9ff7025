// Stand-in for Sytazo.Storage.Standard.ImageBrush (the maker's storage library).
using System.Windows.Media.Imaging;

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored image brush: the image source and how it tiles.
    /// </summary>
    public class ImageBrush : Brush
    {
        public ImageBrush(System.Windows.Media.ImageBrush value) : base(value)
        {
        }

        public ImageSource? Source { get; set; }
    }
}
