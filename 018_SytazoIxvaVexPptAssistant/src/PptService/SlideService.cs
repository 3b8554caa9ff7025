using QRCoder;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.Foundation.Web.FileUpload;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.Paint.Framework;
using Microsoft.Office.Interop.PowerPoint;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// Reads slide counts and thumbnails into the view model and shares the presentation as a QR
    /// code. One operation runs at a time; starting or cancelling one cancels the one before.
    /// </summary>
    internal class SlideService
    {
        /// <summary>Width in pixels of an exported thumbnail.</summary>
        private const int ThumbnailWidth = 320;

        private readonly ILogTracer _log;
        private CancellationTokenSource? _operation;

        public SlideService(ILogTracer log)
        {
            _log = log;
        }

        public void CancelCurrentOperation()
        {
            Interlocked.Exchange(ref _operation, null)?.Cancel();
        }

        private CancellationToken StartOperation()
        {
            var operation = new CancellationTokenSource();
            Interlocked.Exchange(ref _operation, operation)?.Cancel();
            return operation.Token;
        }

        /// <summary>
        /// Sets the slide count and name at once, before the first await, so the page number set
        /// right after is clamped against the real count; then, if asked, exports the thumbnails
        /// (reused from the document's cache) and publishes them.
        /// </summary>
        public async Task UpdateSlideViewModelInfoAsync(Presentation presentation, MainViewModel viewModel, bool isUpdateThumbnails)
        {
            using var slides = ComScope.Wrap(presentation.Slides);
            int slideCount = slides.Value.Count;
            viewModel.SlideCount = slideCount;
            viewModel.PptName = Path.GetFileNameWithoutExtension(presentation.Name);
            if (!isUpdateThumbnails)
            {
                return;
            }

            var token = StartOperation();
            var md5 = SlideCacheService.GetAndCachePptFileMd5(presentation.FullName) ?? Path.GetFileNameWithoutExtension(presentation.Name);
            if (!SlideCacheService.GetThumbnailCaches(md5, out var cacheInfo) || cacheInfo == null || cacheInfo.SlideCount != slideCount)
            {
                cacheInfo = new SlideCacheInfo(slideCount);
            }

            var folder = PathHelper.GetTempPath(md5);
            using var pageSetup = ComScope.Wrap(presentation.PageSetup);
            int height = (int)(ThumbnailWidth * pageSetup.Value.SlideHeight / pageSetup.Value.SlideWidth);
            var thumbnails = new List<SlideScreenshotViewModel>();
            for (int index = 1; index <= slideCount; index++)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (!cacheInfo.SlideScreenshots.TryGetValue(index, out var path) || !File.Exists(path))
                {
                    path = Path.Combine(folder, $"thumbnail_{index}.jpg");
                    int slideIndex = index;
                    _log.IgnoreException(() =>
                    {
                        using var slide = ComScope.Wrap(slides.Value[slideIndex]);
                        slide.Value.Export(path, "jpg", ThumbnailWidth, height);
                    });
                    cacheInfo.SlideScreenshots[index] = path;
                }

                thumbnails.Add(new SlideScreenshotViewModel(index, path));
                // Lets the dispatcher draw between exports.
                await Task.Yield();
            }

            SlideCacheService.CacheThumbnail(md5, cacheInfo);
            viewModel.Thumbnails = thumbnails.ToArray();
        }

        /// <summary>
        /// Uploads a copy of the presentation file and makes a QR code of its address. A cancelled
        /// share fails without a message.
        /// </summary>
        public async Task<PowerPointShareResult> ShareAsync(Presentation presentation, Board board, Action<double> progress)
        {
            var token = StartOperation();
            try
            {
                progress(10);
                string fullName = presentation.FullName;
                if (!File.Exists(fullName))
                {
                    return new PowerPointShareResult(false, null, "请先保存演示文稿再分享");
                }

                // PowerPoint holds the file open, so a copy is uploaded.
                var copy = Path.Combine(SIA.Path.GetTempFolder(), $"{Guid.NewGuid()}{Path.GetExtension(fullName)}");
                File.Copy(fullName, copy);
                progress(30);
                var response = await new AttachmentFileUploadProvider(true).UploadFile(copy);
                _log.IgnoreException(() => File.Delete(copy));
                token.ThrowIfCancellationRequested();
                if (!response.Success || string.IsNullOrEmpty(response.Data))
                {
                    return new PowerPointShareResult(false, null, "上传失败，请检查网络后重试");
                }

                progress(80);
                var qrCodePath = Path.Combine(SIA.Path.GetTempFolder(), $"{Guid.NewGuid()}.png");
                using (var generator = new QRCodeGenerator())
                using (var data = generator.CreateQrCode(response.Data, QRCodeGenerator.ECCLevel.M))
                {
                    await File.WriteAllBytesAsync(qrCodePath, new PngByteQRCode(data).GetGraphic(10), token);
                }

                progress(100);
                return new PowerPointShareResult(true, qrCodePath, null);
            }
            catch (OperationCanceledException)
            {
                return new PowerPointShareResult(false, null, null);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "[Share] 分享失败");
                return new PowerPointShareResult(false, null, "分享失败");
            }
        }
    }
}
