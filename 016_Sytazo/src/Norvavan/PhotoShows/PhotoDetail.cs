/*
 * Downloads one photo into the temp cache folder as soon as it is constructed, runs the file
 * through image optimization, and stores the resulting path. DownloadType picks the route: a web
 * service with progress and cancellation, or an injected handler. Outcomes are reported through
 * the completed, failed, canceled and progress events. Every run ends by completing the task
 * source that WaitForDownloadCompletedAsync hands out. TryDownloadFile deletes the old file and
 * starts a fresh run when none is in progress.
 */
using Sytazo.IO;
using Sytazo.Net;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;
using Sytazo.Threading;
using Sytazo.Windows.Media.Imaging;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class PhotoDetail
    {
        /// <summary>
        /// Recreated at the start of each run and completed in its finally block, so a waiter is
        /// released whether the run succeeds, fails or is canceled.
        /// </summary>
        private TaskCompletionSource<bool> _downloadingSource;

        /// <summary>
        /// Only set on the direct web service path, so Cancel does nothing on the injected handler
        /// path or before the request starts.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private const int MaxTryCount = 3;

        public bool IsDownloading { get; private set; }

        public string Id { get; }

        public int DownloadType { get; }

        public string Url { get; }

        /// <summary>
        /// Empty until a run succeeds; it then holds the optimized file's path, not the path of the
        /// raw download.
        /// </summary>
        public string Path { get; private set; } = string.Empty;

        public string Extension { get; }

        public int Width { get; set; }

        public int Height { get; set; }

        public event EventHandler DownloadCompleted;

        public event EventHandler<ErrorState> DownloadFailed;

        public event EventHandler DownloadCanceled;

        public event EventHandler<DownloadProgress> DownloadProgress;

        public PhotoDetail(string id, string url, string extension, int width, int height, int downloadType)
        {
            DownloadType = downloadType;
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Url = url ?? throw new ArgumentNullException(nameof(url));
            Extension = extension ?? throw new ArgumentNullException(nameof(extension));
            Width = width;
            Height = height;

            // Starts the download right away; the async void method returns at its first await, so
            // the constructor does not wait for the outcome.
            DownloadFile();
        }

        private async void DownloadFile()
        {
            _downloadingSource = new TaskCompletionSource<bool>();
            try
            {
                IsDownloading = true;

                // Each run writes to a new GUID-named file with the photo's extension, so a retry
                // never overwrites an earlier download.
                var localPath = new FileInfo(System.IO.Path.Combine(InteractiveData.InjectAgency.CachePhotosTempFolder, $"{Guid.NewGuid()}{Extension}"));

                HttpResponse ret;

                //直连
                if (DownloadType == 0)
                {
                    // Forwards each report to DownloadProgress subscribers as a fresh
                    // DownloadProgress copy.
                    var progress = new Progress<DownloadProgress>(downloadProgress => { DownloadProgress?.Invoke(this, new DownloadProgress(downloadProgress.CurrentProgress, downloadProgress.TotalProgress)); });
                    var webService = new WebService(InteractiveData.InjectAgency.WebServiceSettings);
                    var contentLength = await webService.GetResponseContentLength(new HttpRequest { Url = Url });
                    // A length of zero or less is treated as a failure before any bytes are
                    // fetched; the finally block still completes the task source.
                    if (contentLength <= 0)
                    {
                        Log.Warn($"下载图片前获取文件大小失败 {Url}");
                        DownloadFailed?.Invoke(this, ErrorState.Other);
                        IsDownloading = false;
                        return;
                    }

                    _cancellationTokenSource = new CancellationTokenSource();
                    ret = await webService.DownloadFileAsync(new DownloadFileRequest { Url = Url, FilePath = localPath.FullName }, progress, _cancellationTokenSource.Token);
                }
                //透传
                else
                {
                    var networkPenetrationDownloadHandler = InteractiveData.InjectAgency.NetworkPenetrationDownloadHandler;
                    if (networkPenetrationDownloadHandler == null)
                    {
                        // Caught by the outer handler below, which logs it and raises
                        // DownloadFailed.
                        throw new InvalidOperationException("透传注入不能为空");
                    }

                    ret = await networkPenetrationDownloadHandler.DownloadAsync(Url, localPath.FullName);
                }

                if (ret.Success)
                {
                    // j is incremented inside the try so the log shows attempts 1 to 3. After the
                    // third OutOfMemoryException the exception is rethrown and reported as a
                    // failure by the outer catch.
                    for (int j = 0; j < MaxTryCount;)
                    {
                        try
                        {
                            j++;
                            Path = ImageOptimization.Optimization(localPath.FullName, InteractiveData.InjectAgency.CachePhotosTempFolder, false);
                            break;
                        }
                        catch (OutOfMemoryException ex)
                        {
                            // Forces a full collection before the next attempt so the optimizer
                            // retries with the reclaimed memory.
                            GC.Collect();
                            GC.WaitForFullGCComplete();

                            Log.Error($"重试次数：{j}", ex);
                            if (j == MaxTryCount)
                            {
                                throw;
                            }
                        }
                    }

                    DownloadCompleted?.Invoke(this, EventArgs.Empty);
                    Dispose();
                }
                else if (ret.Error is OperationCanceledException)
                {
                    // On this path cancellation arrives as the response's error object rather than
                    // as a thrown exception, so it is checked here.
                    DownloadCanceled?.Invoke(this, EventArgs.Empty);

                    Dispose();
                }
                else
                {
                    Log.Warn($"照片上传模块：下载照片出错，{Url}，{ret.Error?.ToString() ?? ret.Html}");

                    // The error's HResult decides between the out-of-memory-or-long-name state and
                    // the generic state; a missing error object counts as generic.
                    DownloadFailed?.Invoke(this, ret.Error != null ? (Win32Error.IsOutofMemoryOrNameOverLength(ret.Error.HResult) ? ErrorState.OutOfMemoryOrNameOverLength : ErrorState.Other) : ErrorState.Other);
                }
            }
            catch (Exception ex)
            {
                Log.Error("照片上传模块：下载照片出错", ex);

                DownloadFailed?.Invoke(this, Win32Error.IsOutofMemoryOrNameOverLength(ex.HResult) ? ErrorState.OutOfMemoryOrNameOverLength : ErrorState.Other);
            }
            finally
            {
                //向请求照片的Task通知执行完成
                _downloadingSource.SetResult(true);
                // On success Dispose runs twice. It clears the field before disposing, so the
                // second call does not touch the token source again.
                Dispose();
            }
        }

        /// <summary>
        /// Falls back to an already completed task when no run has set the source.
        /// </summary>
        public Task WaitForDownloadCompletedAsync() => _downloadingSource?.Task ?? CompletedTask.Value;

        private void Dispose()
        {
            IsDownloading = false;

            var cancellationTokenSource = _cancellationTokenSource; // Capture a local variable, avoid thread concurrency
            if (cancellationTokenSource != null)
            {
                _cancellationTokenSource = null;

                cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Passing true makes the first exception thrown by a callback propagate at once instead of
        /// being aggregated.
        /// </summary>
        public void Cancel() => _cancellationTokenSource?.Cancel(true);

        public void TryDownloadFile()
        {
            // Does nothing while a run is active, so repeated retries do not start overlapping
            // downloads.
            if (IsDownloading)
            {
                return;
            }

            if (File.Exists(Path))
            {
                try
                {
                    // Deletion failures are ignored because the next run writes to a new file name
                    // anyway.
                    File.Delete(Path);
                }
                catch
                {
                    //ignore
                }
            }

            // Clearing Path first means File.Exists checks find no file until the new run
            // succeeds.
            Path = string.Empty;
            DownloadFile();
        }
    }
}
