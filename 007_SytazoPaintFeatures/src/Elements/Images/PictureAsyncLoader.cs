using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// Provides middle-layer wrapping <see cref="WebClient"/>'s async download file method.
    /// </summary>
    public static class PictureAsyncLoader
    {
        /// <summary>
        /// Downloads the resource with the specified URI to a local file (if necessary),
        /// updates picture bounds with <see cref="RectStretch.Fill"/> method.
        /// </summary>
        /// <param name="picture">Target picture.</param>
        /// <param name="source">URI of picture resource to download.</param>
        /// <param name="localFileName">Name of the local file that is to receive this file.</param>
        /// <param name="fillBounds">Indicates if picture's original bounds will be replaced with the original size.</param>
        /// <returns>A task holding the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">If any parameter is <see langword="null"/>.</exception>
        /// <exception cref="FileNotFoundException">If source uri points to an invalid local file path.</exception>
        public static async Task LoadAsync(
            [NotNull] this Picture picture,
            [NotNull] Uri source,
            [NotNull] string localFileName,
            bool fillBounds = true)
        {
            if (picture == null)
            {
                throw new ArgumentNullException(nameof(picture));
            }

            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (localFileName == null)
            {
                throw new ArgumentNullException(nameof(localFileName));
            }

            // Resolved to an absolute path here because it is later wrapped in an absolute Uri,
            // which would throw for a relative name.
            localFileName = Path.GetFullPath(localFileName);

            // File URIs are used in place and never copied, so localFileName is not used on this
            // path.
            if (source.IsFile)
            {
                string localPath = source.LocalPath;
                if (!File.Exists(localPath))
                {
                    throw new FileNotFoundException(
                        "Specified source is a local file path but file is not found.", localPath);
                }

                // The source is replaced only when the full path differs, so reloading the same
                // file keeps the current bounds and viewbox.
                if (Path.GetFullPath(picture.Source.LocalPath) != localPath)
                {
                    ReplaceSourceWithFillingBounds(picture, new Uri(localPath, UriKind.Absolute), fillBounds);
                }

                Log.Debug($"[Picture] Id：{picture.Id}， IsDownloading={false}: {source.OriginalString}");
                return;
            }

            // The completion handler logs this captured id instead of reading the picture.
            string id = picture.Id;
            using (var client = new WebClient())
            {
                client.DownloadFileCompleted += (sender, args) =>
                {
                    Log.Info($"[Picture] Id：{id}， DownloadCompleted -> {source.OriginalString}。");
                };

                // An existing file at the target is deleted first, off the calling thread, so the
                // download always writes a fresh copy.
                if (File.Exists(localFileName))
                {
                    await Task.Run(() => File.Delete(localFileName));
                }

                await client.DownloadFileTaskAsync(source, localFileName);
            }

            // Reached only after the download finished and the client was disposed; a failed
            // download throws before the picture changes.
            ReplaceSourceWithFillingBounds(picture, new Uri(localFileName, UriKind.Absolute), fillBounds);
        }

        private static void ReplaceSourceWithFillingBounds(Picture picture, Uri source, bool fillBounds)
        {
            Rect bounds = picture.Bounds;
            picture.Source = source;
            // The viewbox spans the whole image at its original size, read after the new source is
            // assigned.
            picture.Viewbox = new Rect(0, 0, picture.OriginalSize.Width, picture.OriginalSize.Height);
            if (fillBounds)
            {
                Size originalSize = picture.OriginalSize;
                // Keeps the old top-left corner with the image's original size, then stretches
                // that rect into the old bounds.
                var rect = new Rect(bounds.Left, bounds.Top, originalSize.Width, originalSize.Height);
                var result = Geometry2D.FillInto(rect, bounds, RectStretch.Fill);
                picture.Bounds = result;
            }
        }
    }
}
