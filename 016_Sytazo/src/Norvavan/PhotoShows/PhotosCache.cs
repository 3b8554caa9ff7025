/*
 * Caches details of downloadable photos announced by another party, keyed by photo id in a static
 * dictionary that every instance shares. The constructor subscribes to upload-completed,
 * upload-canceled and startup notifications. The first two only add or cancel cached photos.
 * Startup also fills the view model's id list, shows or restores the photo window on the UI
 * thread, and then starts the show. Bad input gets a reply message with a negative code.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Composition;
using Sytazo.Windows.Threading;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class PhotosCache
    {
        public PhotosCache()
        {
            INotifyFromOther notifyFromOther = Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther;
            notifyFromOther.RegisterNotify<PhotosUploadCompletedInfo>("PhotosUploadCompletedFromOther", this.OnPhotosUploadCompletedFromOther);
            notifyFromOther.RegisterNotify<NotifyInfo>("PhotosUploadCanceledFromOther", this.OnPhotosUploadCanceledFromOther);
            notifyFromOther.RegisterNotify<StartupPhotoShowsInfo>("StartupPhotoShowsFromOther", this.OnStartupPhotoShowsFromOther);
        }

        private async void OnStartupPhotoShowsFromOther(StartupPhotoShowsInfo e)
        {
            // Caching runs first, so a null or empty list gets a code -1 reply before the null
            // check returns. An empty list that is not null still goes on to open the window.
            CachePhotos(e.Photos, e.TraceID, e.DownloadType);
            if (e.Photos == null)
            {
                return;
            }
            string[] ids = e.Photos.Select(x => x.Id).ToArray();
            PhotoShowsViewModel.Instance.PhotoIds = ids;
            await StartupPhotoShows().ConfigureAwait(true);
            await PhotoShowsViewModel.Instance.StartupPhotoShowsFromPc(ids, e.TraceID)
                                         .ConfigureAwait(false);
        }

        private void OnPhotosUploadCompletedFromOther(PhotosUploadCompletedInfo e)
        {
            CachePhotos(e.Photos, e.TraceID, e.DownloadType);
        }

        private void OnPhotosUploadCanceledFromOther(NotifyInfo e)
        {
            // Cancels every cached photo, not only the photos from one upload.
            foreach (PhotoDetail item in Photos.Values)
            {
                item?.Cancel();
            }
        }

        private void CachePhotos(IList<PhotoInfo> photos, string traceID, int downloadType)
        {
            var notifyFromPhotoShows = Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows;
            // A null or empty list gets a single code -1 reply, and nothing is cached.
            if (photos == null || photos.Count == 0)
            {
                notifyFromPhotoShows.Notify("ReplyStartupPhotoShowsFromPhotoShows",
                                            new ReplyInfo
                                            {
                                                TraceID = traceID,
                                                Code = -1,
                                                Reason = "收到的图片数量为空"
                                            });

                return;
            }

            foreach (PhotoInfo f in photos)
            {
                // A photo with no Extension, DownloadUrl or Id is skipped and gets its own code -2
                // reply, so one batch can produce several replies while its valid photos are still
                // cached.
                if (string.IsNullOrWhiteSpace(f.Extension) == false &&
                    string.IsNullOrWhiteSpace(f.DownloadUrl) == false &&
                    string.IsNullOrWhiteSpace(f.Id) == false)
                {
                    Add(f.Id, f.DownloadUrl, f.Extension, f.PhotoWidth, f.PhotoHeight, downloadType);
                }
                else
                {
                    notifyFromPhotoShows.Notify("ReplyStartupPhotoShowsFromPhotoShows",
                                                new ReplyInfo
                                                {
                                                    TraceID = traceID,
                                                    Code = -2,
                                                    Reason = "收到的Extension、DownloadUrl、Id 可能为空"
                                                });
                }
            }
        }

        private async Task StartupPhotoShows()
        {
            // Window work has to run on the application's dispatcher thread, so execution moves
            // there first.
            await ThreadSwitcher.ResumeForegroundAsync(Application.Current.Dispatcher);
            if (InteractiveData.PhotoShowsWindow is null)
            {
                // A window is created only when none is stored. An existing minimized window is
                // maximized, and a window in any other state is left alone. The open event is
                // reported in all three cases.
                var window = new PhotoShowsWindow();
                InteractiveData.PhotoShowsWindow = window;
                window.Show();
            }
            else if (PhotoShowsViewModel.Instance.PhotoShowsWindowState == WindowState.Minimized)
            {
                PhotoShowsViewModel.Instance.MaximizePhotoShows.Execute(null);
            }
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Open");
        }

        private void Add(string photoId, string url, string extension, int width, int height, int downloadType)
        {
            // The update delegate returns the existing entry, so the first detail stored for an id
            // is kept, and a later url, size or download type for that id is ignored.
            _ = Photos.AddOrUpdate(photoId, _ => new PhotoDetail(photoId, url, extension, width, height, downloadType),
                                     (_s, detail) => detail);
        }

        private static readonly ConcurrentDictionary<string, PhotoDetail> Photos = new ConcurrentDictionary<string, PhotoDetail>();

        /// <summary>
        /// Uses the indexer, so an id that was never cached throws KeyNotFoundException instead of
        /// returning null.
        /// </summary>
        internal static PhotoDetail GetPhotoByPhotoId(string photoId)
        {
            return Photos[photoId];
        }
    }
}
