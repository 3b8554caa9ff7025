/*
 * Keeps one view model per photo id and mirrors that photo's PhotoDetail download into bindable
 * state, progress and failure text. The constructor subscribes to the photo's four events and
 * derives the starting state from whether a download is running and whether its file exists.
 * RetryCommand restarts the download and reports a usage event.
 */
using Sytazo.Escort;
using Sytazo.Net.Http;
using Sytazo.Windows.Input;
using Sytazo.Windows.Localization;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Input;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class PhotoDownloadingViewModel : BindableObject
    {
        /// <summary>
        /// Keys are compared ordinally. Entries are never removed, so each view model and its event
        /// subscriptions last as long as the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, PhotoDownloadingViewModel> ViewModels = new ConcurrentDictionary<string, PhotoDownloadingViewModel>(StringComparer.Ordinal);

        private readonly string _photoId;

        private DownloadState _state;

        private string _failedText = Lang.Get("Lang.PhotoShows.Downloading.Failed");

        private double _progress;

        private PhotoDownloadingViewModel(string photoId)
        {
            _photoId = photoId ?? throw new ArgumentNullException(nameof(photoId));

            RetryCommand = new DelegateCommand(Retry);

            var photoDetail = PhotosCache.GetPhotoByPhotoId(photoId);

            photoDetail.DownloadProgress += PhotoDetail_DownloadProgress;
            photoDetail.DownloadFailed += PhotoDetail_DownloadFailed;
            photoDetail.DownloadCanceled += PhotoDetail_DownloadCanceled;
            photoDetail.DownloadCompleted += PhotoDetail_DownloadCompleted;

            // A photo that is neither downloading nor backed by an existing file starts in the
            // failed state.
            if (!photoDetail.IsDownloading && File.Exists(photoDetail.Path))
            {
                _state = DownloadState.Downloaded;
            }
            else
            {
                _state = photoDetail.IsDownloading ? DownloadState.Downloading : DownloadState.DownloadFailed;
            }
        }

        public DownloadState State
        {
            get => _state;
            set => SetValue(ref _state, value);
        }

        public string FailedText
        {
            get => _failedText;
            set => SetValue(ref _failedText, value);
        }

        public double Progress
        {
            get => _progress;
            set => SetValue(ref _progress, value);
        }

        public ICommand RetryCommand { get; }

        private void Retry()
        {
            // State is set before the call. If a run is already active, TryDownloadFile does
            // nothing and that run's events update the state.
            State = DownloadState.Downloading;
            Progress = 0;

            PhotosCache.GetPhotoByPhotoId(_photoId).TryDownloadFile();
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_reload");
        }

        private void PhotoDetail_DownloadProgress(object sender, Net.Http.DownloadProgress e)
        {
            // Yields a fraction from 0 to 1; for example, 512 of 2048 gives 0.25. The 1.0 factor
            // avoids integer division.
            Progress = e.CurrentProgress * 1.0 / e.TotalProgress;
        }

        private void PhotoDetail_DownloadCompleted(object sender, EventArgs e)
        {
            State = DownloadState.Downloaded;
            Progress = 1;
        }

        /// <summary>
        /// Cancellation is shown as a failure, but FailedText keeps whichever message was set last.
        /// </summary>
        private void PhotoDetail_DownloadCanceled(object sender, EventArgs e)
        {
            State = DownloadState.DownloadFailed;
            Progress = 0;
        }

        private void PhotoDetail_DownloadFailed(object sender, ErrorState e)
        {
            // Only the out-of-memory-or-long-name state gets its own message; every other state
            // uses the generic failure text.
            FailedText = Lang.Get(e == ErrorState.OutOfMemoryOrNameOverLength ? "Lang.PhotoShows.Downloading.OutOfMemory" : "Lang.PhotoShows.Downloading.Failed");
            State = DownloadState.DownloadFailed;
            Progress = 0;
        }

        /// <summary>
        /// Returns the cached instance for the id, creating one and subscribing it to the photo's
        /// events on first use.
        /// </summary>
        public static PhotoDownloadingViewModel FromPhotoId(string photoId) => ViewModels.GetOrAdd(photoId, id => new PhotoDownloadingViewModel(id));
    }
}
