// Stand-in for Sytazo.Windows.Media.Imaging.ImageOptimization (the maker's WPF library).
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Windows.Media.Imaging
{
    public static class ImageOptimization
    {
        /// <summary>
        /// The image as it should be shown: here the file itself, copied into the folder when it is
        /// elsewhere.
        /// </summary>
        public static string Optimization(string file, string folder, bool deleteSource)
        {
            var target = Path.Combine(folder, Path.GetFileName(file));
            if (string.Equals(Path.GetFullPath(target), Path.GetFullPath(file), StringComparison.OrdinalIgnoreCase))
            {
                return file;
            }

            File.Copy(file, target, true);
            if (deleteSource)
            {
                File.Delete(file);
            }

            return target;
        }

        /// <summary>
        /// Loads the image fully, ignoring its embedded colour profile.
        /// </summary>
        public static ImageSource CreateImageWithoutColorProfile(Uri uri)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            image.UriSource = uri;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
