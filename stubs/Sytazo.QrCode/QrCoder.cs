// Stand-in for Sytazo.QrCode.QrCoder (the maker's QR library): hands on to QRCoder.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QRCoder;

namespace Sytazo.QrCode
{
    public static class QrCoder
    {
        /// <summary>
        /// A frozen image of the QR code of <paramref name="text"/>, usable from any thread.
        /// </summary>
        public static ImageSource Make(string text)
        {
            using var generator = new QRCodeGenerator();
            using var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
            var png = new PngByteQRCode(data).GetGraphic(10);

            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(png);
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
