// Stand-in for Sytazo.Windows.Media.Imaging.BitmapSourceExtensions (the maker's WPF library).
using System.IO;
using System.Windows.Media.Imaging;

namespace Sytazo.Windows.Media.Imaging
{
    /// <summary>
    /// Saving bitmaps.
    /// </summary>
    public static class BitmapSourceExtensions
    {
        public static void SaveToFile(this BitmapSource bitmap, string path, bool overwrite) =>
            SaveToFile(bitmap, ImageFormat.FromFileName(path), path, overwrite);

        public static void SaveToFile(this BitmapSource bitmap, ImageFormat format, string path, bool overwrite)
        {
            if (!overwrite && File.Exists(path))
            {
                return;
            }

            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using var stream = File.Create(path);
            var encoder = format.CreateEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }

        public static MemoryStream ToMemoryStream(this BitmapSource bitmap, ImageFormat format)
        {
            var stream = new MemoryStream();
            var encoder = format.CreateEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
            stream.Position = 0;
            return stream;
        }
    }
}
