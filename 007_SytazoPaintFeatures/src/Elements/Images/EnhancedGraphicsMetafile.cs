/*
 * Converts an image file, meant for enhanced metafiles, into a PNG in the same folder and returns
 * the PNG's path. FixEnhancedGraphicsMetafile first calls TryFixEnhancedGraphicsMetafile. That
 * method draws the file as a Metafile onto a transparent bitmap that has the metafile's size and
 * resolution. If that attempt throws for any reason, the file is loaded as a plain Bitmap and
 * saved instead. Both routes choose the output name through GetNewName, so an existing file is
 * never overwritten.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Sytazo.Paint.Features.Elements.Images
{
    public static class EnhancedGraphicsMetafile
    {
        public static string FixEnhancedGraphicsMetafile(string file)
        {
            if (TryFixEnhancedGraphicsMetafile(file, out string filename))
            {
                return filename;
            }

            // This fallback has no catch, so if the file also cannot be loaded as a Bitmap, the
            // exception reaches the caller.
            using (var bitmap = new Bitmap(file))
            {
                filename = GetNewName(file, ".png");
                bitmap.Save(filename, ImageFormat.Png);
                return filename;
            }
        }

        private static bool TryFixEnhancedGraphicsMetafile(string file, out string filename)
        {
            try
            {
                using (var metafile = new Metafile(file))
                {
                    filename = GetNewName(file, ".png");

                    MetafileHeader header = metafile.GetMetafileHeader();
                    int width = metafile.Width;
                    int height = metafile.Height;
                    using (var bitmap = new Bitmap(width, height))
                    {
                        bitmap.SetResolution(header.DpiX, header.DpiY);

                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            // Clearing to transparent first means any area the metafile does not
                            // paint stays see-through in the saved PNG.
                            graphics.Clear(Color.Transparent);
                            graphics.DrawImage(metafile, 0, 0);
                        }

                        bitmap.Save(filename, ImageFormat.Png);
                    }
                }

                return true;
            }
            catch
            {
                filename = string.Empty;
                return false;
            }
        }

        internal static string GetNewName(string file, string ext)
        {
            var filename = Path.Combine(Path.GetDirectoryName(file),
                Path.GetFileNameWithoutExtension(file) + ext);
            // A source that is itself a .png with this name ends up here too, so it is not
            // overwritten. Random 32-digit names are drawn until one does not exist.
            while (File.Exists(filename))
            {
                filename = Path.Combine(Path.GetDirectoryName(file),
                    Guid.NewGuid().ToString("N") + ext);
            }

            return filename;
        }
    }
}
