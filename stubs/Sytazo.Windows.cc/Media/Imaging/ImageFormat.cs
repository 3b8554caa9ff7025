// Stand-in for Sytazo.Windows.Media.Imaging.ImageFormat (the maker's WPF library).
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Sytazo.Windows.Media.Imaging
{
    /// <summary>
    /// Image file format and its encoder.
    /// </summary>
    public sealed class ImageFormat
    {
        private readonly Func<BitmapEncoder> _createEncoder;

        private ImageFormat(string name, Func<BitmapEncoder> createEncoder)
        {
            Name = name;
            _createEncoder = createEncoder;
        }

        public static ImageFormat Png { get; } = new ImageFormat("png", () => new PngBitmapEncoder());

        public static ImageFormat Jpeg { get; } = new ImageFormat("jpg", () => new JpegBitmapEncoder());

        public static ImageFormat Bmp { get; } = new ImageFormat("bmp", () => new BmpBitmapEncoder());

        public string Name { get; }

        public BitmapEncoder CreateEncoder() => _createEncoder();

        /// <summary>
        /// The format the file extension names; PNG when unknown.
        /// </summary>
        public static ImageFormat FromFileName(string fileName) => Path.GetExtension(fileName).ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => Jpeg,
            ".bmp" => Bmp,
            _ => Png
        };
    }
}
