/*
 * Downloads files from URLs into a per-key folder under the application-data dependency folder. An
 * ini file in that folder records which local path each URL was saved to. GetOrDownloadFileAsync
 * trusts that record if the file still exists; otherwise it joins or starts a download tracked per
 * URL as a DownloadingState. Each state holds the target file, the current download task and its
 * cancellation token. DownloadFileCoreAsync does the transfer and turns every failure into null.
 */
using Sytazo.Configurations;
using Sytazo.Configurations.Core;
using Sytazo.IO;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 依赖互联网文件的缓存，当发起请求的依赖文件不存在时，但可以从指定的地址下载时，就可以应用此类型。
    /// 例如，可以用它来预先缓存某个应用所必须的 DLL，或每次需要用户下载一个文件。
    /// </summary>
    /// <example>
    /// <code>
    /// var converter = new DependentWebFileCache("CommonHelper");
    /// FileInfo file = await converter.GetOrDownloadFileAsync("https://www.baidu.com/favicon.ico", "看你需要结果的文件名.ico");
    /// if (file != null)
    /// {
    ///     // 得到了需要的文件或图片，file.FullName 可用作文件路径。
    /// }
    /// else
    /// {
    ///     // 调用处进行容错操作。如返回 null，例如使用默认文件替代。
    /// }
    /// </code>
    /// </example>
    public class DependentWebFileCache
    {
        private readonly string _dependencyKey;
        private readonly DirectoryInfo _dependencyDirectory;
        private readonly DirectoryInfo _cacheFileDirectory;
        private readonly CacheConfiguration _cache;
        /// <summary>
        /// URLs are compared case-insensitively, so URLs that differ only in letter case share one
        /// download and one target file.
        /// </summary>
        private readonly ConcurrentDictionary<string, DownloadingState> _downloadingTasks = new ConcurrentDictionary<string, DownloadingState>(StringComparer.OrdinalIgnoreCase);

        /// <param name="dependencyKey">表示需要创建的，需要预先缓存的一组文件的名称。如果该名称不存在，则构造器会创建之。</param>
        public DependentWebFileCache(string dependencyKey, params string[] subDirectories)
        {
            if (string.IsNullOrWhiteSpace(dependencyKey))
            {
                throw new ArgumentException($"“{nameof(dependencyKey)}”不能为 null 或空白。", nameof(dependencyKey));
            }
            if (subDirectories is null)
            {
                throw new ArgumentNullException(nameof(subDirectories));
            }

            this._dependencyKey = dependencyKey;
            this._dependencyDirectory = new DirectoryInfo(Path.Combine(InteractiveData.InjectAgency.AppdataDependencyFolder, dependencyKey));
            // Subdirectory names are appended to the dependency folder in order, skipping null
            // entries; for example, "a" and "b" give <dependency folder>\a\b. With no
            // subdirectories, files go straight into the dependency folder.
            this._cacheFileDirectory = subDirectories?.Length > 0 ? new DirectoryInfo(Path.Combine(new[] { this._dependencyDirectory.FullName }.Concat(subDirectories.OfType<string>()).ToArray())) : this._dependencyDirectory;
            // The URL-to-path record lives in "<key>.ini" inside the dependency folder itself, not
            // in the subdirectory.
            this._cache = ConfigurationFactory.FromFile(Path.Combine(this._dependencyDirectory.FullName, dependencyKey + ".ini")).CreateAppConfigurator()
                .Of<CacheConfiguration>();
        }

        public async Task<FileInfo> GetOrDownloadFileAsync(string url, string desiredFileNameWithExtension, CancellationToken cancellationToken = default)
        {
            // A record that is missing or empty, or that points at a deleted file, falls through
            // to downloading.
            if (this._cache[url] is { } localFilePath && File.Exists(localFilePath))
            {
                return new FileInfo(localFilePath);
            }
            // The record stays blank until the awaited result is written back below, so a download
            // that ends in null leaves it empty.
            this._cache[url] = "";

            var desiredFile = new FileInfo(Path.Combine(this._cacheFileDirectory.FullName, desiredFileNameWithExtension));
            // The first caller for a URL creates the state, and later callers reuse it. Their
            // desiredFileNameWithExtension is therefore ignored while that state exists, and the
            // file keeps the first caller's name.
            var fileInfo = await this._downloadingTasks.AddOrUpdate(url, _ =>
            {
                var state = new DownloadingState(desiredFile, cancellationToken);
                var task = this.DownloadFileCoreAsync(url, state);
                state.ResetTask(task);
                return state;
            }, (_, state) =>
            {
                // A previous attempt that faulted, was canceled or finished with null is restarted
                // with the new caller's token. A running or successful task is shared instead, and
                // the new token is linked to the stored one.
                if (state.LocalFileTask.IsFaulted || state.LocalFileTask.IsCanceled
                    || (state.LocalFileTask.IsCompleted && state.LocalFileTask.Result is null))
                {
                    // The token must be replaced before DownloadFileCoreAsync is called, because
                    // that method reads state.CancellationToken synchronously when it starts the
                    // transfer.
                    state.ResetCancellationToken(cancellationToken);
                    var task = this.DownloadFileCoreAsync(url, state);
                    state.ResetTask(task);
                }
                else
                {
                    state.LinkCancellationToken(cancellationToken);
                }
                return state;
            }).LocalFileTask.ConfigureAwait(false);
            // Stores the path on success or an empty string on failure, so the next call retries
            // rather than relying on the record.
            this._cache[url] = fileInfo?.FullName ?? "";
            return fileInfo;
        }

        /// <summary>
        /// Exceptions are caught and logged. Every unsuccessful outcome, cancellation included,
        /// returns null, which GetOrDownloadFileAsync treats as a retryable failure.
        /// </summary>
        private async Task<FileInfo?> DownloadFileCoreAsync(string url, DownloadingState state)
        {
            var localFile = state.LocalFile;
            try
            {
                Log.Info($"[{_dependencyKey}] Downloading file from {url}.");
                var webService = new WebService(InteractiveData.InjectAgency.WebServiceSettings);
                // The timeout is three seconds, passed as 3000 milliseconds.
                var response = await webService.DownloadFileAsync<HttpResponse>(new DownloadFileRequest
                {
                    Url = url,
                    FilePath = localFile.FullName,
                    TimeOut = (int)TimeSpan.FromSeconds(3).TotalMilliseconds
                }, new Progress<DownloadProgress>(), state.CancellationToken).ConfigureAwait(false);
                if (response.Success)
                {
                    Log.Info($"[{_dependencyKey}] Download file to {localFile} success.");
                    return localFile;
                }

                // A canceled download is logged as canceled and then also reaches the warning and
                // failure log entries below.
                if (response.Error is OperationCanceledException)
                {
                    Log.Info($"[{_dependencyKey}] Download file canceled.");
                }
                Log.Warn($"照片上传模块：下载照片出错{response.Error?.Message ?? response.Html}");
                Log.Info(response.Error is { } ex
                    ? $"[{_dependencyKey}] Download file failed. HResult = {ex.HResult}"
                    : $"[{_dependencyKey}] Download file failed. Reason is unknown.");
            }
            catch (Exception ex)
            {
                Log.Warn($"[{_dependencyKey}] Download file failed.", ex);
            }
            return null;
        }

        private sealed class DownloadingState
        {
            /// <summary>
            /// LocalFileTask starts as an already completed null task, so it is never null before
            /// ResetTask installs the real download.
            /// </summary>
            public DownloadingState(FileInfo localFile, CancellationToken initialCancellationToken)
            {
                this.LocalFile = localFile ?? throw new ArgumentNullException(nameof(localFile));
                CancellationToken = initialCancellationToken;
                this.LocalFileTask = Task.FromResult<FileInfo?>(null);
            }

            /// <summary>
            /// 表示下载后的文件的路径。
            /// </summary>
            public FileInfo LocalFile { get; }
            /// <summary>
            /// 表示下载文件的异步结果。
            /// </summary>
            public Task<FileInfo?> LocalFileTask { get; private set; }
            /// <summary>
            /// 表示取消可能由于重试而有所改变。
            /// </summary>
            public CancellationToken CancellationToken { get; private set; }

            /// <summary>
            /// 将新的 <see cref="CancellationToken"/> 与现存的联合使用。
            /// </summary>
            /// <remarks>
            /// 必须保证线程安全。当重试失败的任务时，由于仍然应考虑首次下载的取消请求，
            /// 则需要临时将新的消取请求与第一次下载的取消请求合并成一个新的取消请求，并作为重试的取消请求。
            /// </remarks>
            internal void LinkCancellationToken(CancellationToken cancellationToken)
            {
                CancellationToken = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken).Token;
            }

            /// <summary>
            /// 取代当前的 <see cref="CancellationToken"/>。
            /// </summary>
            /// <remarks>
            /// 当重试失败的任务时，此前的取消请求已然无效，
            /// 因此用本次的取消请求直接替代之。
            /// </remarks>
            internal void ResetCancellationToken(CancellationToken cancellationToken)
            {
                CancellationToken = cancellationToken;
            }

            internal void ResetTask(Task<FileInfo?> task)
            {
                this.LocalFileTask = task;
            }
        }
        private sealed class CacheConfiguration : Configuration
        {
            public CacheConfiguration() : base(null!)
            {
            }

            /// <summary>
            /// Reads and writes the configuration string stored under the URL as its key; a null
            /// URL throws ArgumentNullException.
            /// </summary>
            internal new string? this[string url]
            {
                get => this.GetString(url ?? throw new ArgumentNullException(nameof(url)));
                set => this.SetValue(value, url ?? throw new ArgumentNullException(nameof(url)));
            }
        }
    }
}
