using System.IO;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 照片页上的照片本身，照片下载完成后显示
    /// </summary>
    public class PhotoShowMainElement : Element
    {
        private readonly FlexibleImage _image = new FlexibleImage();

        public PhotoShowMainElement(string id)
        {
            Id = id;
            Children.Add(_image);
            var photo = PhotosCache.GetPhotoByPhotoId(id);
            if (photo != null && photo.Width > 0 && photo.Height > 0)
            {
                Bounds = new Rect(0, 0, photo.Width, photo.Height);
            }

            Loaded += OnLoaded;
        }

        /// <summary>
        /// 下载到的照片文件，下载完成前为 null
        /// </summary>
        public FileInfo PhotoFile { get; private set; }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            var photo = PhotosCache.GetPhotoByPhotoId(Id);
            if (photo == null)
            {
                return;
            }

            await photo.WaitForDownloadCompletedAsync();
            if (File.Exists(photo.Path))
            {
                PhotoFile = new FileInfo(photo.Path);
                _image.FileName = photo.Path;
            }
        }
    }
}
