/*
 * Drives content perception for the open presentation, keeping a shared page list that the UI
 * thread, Start and a background loop all read under one lock. Construction hooks the view-model
 * and client events, starts a loop that reads slide indices from a channel, and launches Start,
 * which registers every slide as a page with the perception client. Start reuses pages the server
 * already has and exports and uploads the others as JPEG thumbnails. When the user stays on a
 * slide, that slide and up to two neighbours on each side are queued, and the loop triggers
 * perception once per page. Status events set each page's result flag, and the current slide's
 * flag drives the toolbar's HasPerceptionResult.
 */
using Sytazo.IO;
using Sytazo.Net.WebServices;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation.Web.PcModuleCheck;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.PptAssistant.PptService;
using Taldevan.DocumentPerception.Communication;
using Microsoft.Office.Interop.PowerPoint;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Threading;

namespace Sytazo.IxvaVex.PptAssistant.NorvavanScreenPerception;

internal class PerceptionManager : IDisposable
{
    /// <summary>
    /// Slides queued on each side of the current one; with current index 5 in a 20-slide deck,
    /// indices 5, 6 and 7 are queued, then 4 and 3.
    /// </summary>
    const int PreperceptionCount = 2;
    const string Source = "PptService";
    const int DocumentType = 1;

    private readonly PerceptionClient _client;

    private readonly MainViewModel _mainViewModel;
    private readonly Presentation _currentPresentation;
    /// <summary>
    /// Not readonly because Start assigns a generated id when the file lookup returned null.
    /// </summary>
    private string _documentId;
    private readonly string _documentName;

    /// <summary>
    /// Touched from the UI thread, Start's continuations and the loop thread, so every access takes
    /// _pageInfosLock.
    /// </summary>
    private readonly List<DocumentPageInfoEx> _currentPageInfos = [];
    /// <summary>
    /// Unbounded and duplicates are allowed; a repeated index returns early through
    /// HasTriggerPerception.
    /// </summary>
    private readonly Channel<int> _channel = Channel.CreateUnbounded<int>();
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private readonly object _pageInfosLock = new();
    /// <summary>
    /// Count of Start runs in progress; the loop uses it to tell whether a missing page may still
    /// be registered.
    /// </summary>
    private int _runningStarts;

    /// <summary>
    /// Resets the toolbar flag, hooks the events, derives the document id from the file path, then
    /// starts the reader loop and a fire-and-forget Start.
    /// </summary>
    public PerceptionManager(MainViewModel mainViewModel, Presentation currentPresentation, PerceptionClient client)
    {
        _client = client;
        _mainViewModel = mainViewModel;
        _currentPresentation = currentPresentation;
        _mainViewModel.HasPerceptionResult = false;
        _mainViewModel.PropertyChanged += MainViewModelOnPropertyChanged;
        _client.DocumentPerceptionStatusChanged += OnDocumentStatusChanged;
        _client.RestartDocumentPerception += OnRestartDocumentPerception;
        _documentId = SlideCacheService.GetAndCachePptFileMd5(currentPresentation.FullName);
        _documentName = Path.GetFileNameWithoutExtension(_currentPresentation.Name);
        StartSlidePerceptionLoop();
        _ = Start();
    }

    private string Uid => SIA.Account.UserId;

    private string Token => SIA.Account.Token;

    /// <summary>
    /// Page numbers are 1-based and page indices 0-based, so page 1 maps to index 0 and a page
    /// number of 0 gives -1.
    /// </summary>
    private int CurrentSlideIndex => _mainViewModel.CurrentSlidePageNumber - 1;

    /// <summary>
    /// Events for other documents or for pages not yet in the list are dropped; only the current
    /// slide updates the toolbar.
    /// </summary>
    private void OnDocumentStatusChanged(object? sender, DocumentPerceptionStatusChangedInfo e)
    {
        if (_documentId != e.DocumentId)
        {
            return;
        }
        if (TryGetPageExByIndex(e.DocumentId, e.PageInfo.ImageIndex, out var pageEx))
        {
            Log.Info($"[DocumentPerception] OnDocumentStatusChanged {e.DocumentId} {e.PageInfo.ImageIndex} hasResult: {e.HasResult} pageEx.HasPerceptionResult: {pageEx.HasPerceptionResult}");
            pageEx.HasPerceptionResult = e.HasResult;
            if (e.PageInfo.ImageIndex == CurrentSlideIndex)
            {
                UpdateToolBarStatus(e.HasResult);
            }
        }
    }

    /// <summary>
    /// On the dispatcher it clears the list, which drops every trigger and result flag, then
    /// re-registers all slides under the same document id.
    /// </summary>
    private void OnRestartDocumentPerception(object? sender, RestartDocumentPerceptionInfo e)
    {
        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
        {
            lock (_pageInfosLock) _currentPageInfos.Clear();
            UpdateToolBarStatus(false);
            _ = Start();
        });
    }

    /// <summary>
    /// On a slide change, shows the stored result flag and schedules perception; an index below 0
    /// or an unregistered page clears the toolbar flag instead.
    /// </summary>
    private void MainViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_mainViewModel.CurrentSlidePageNumber))
        {
            int i = CurrentSlideIndex;
            if (i >= 0 && TryGetPageExByIndex(_documentId, i, out var pageEx))
            {
                UpdateToolBarStatus(pageEx.HasPerceptionResult);
                _ = StartSlidePerceptionWithDelay(i);
            }
            else
            {
                UpdateToolBarStatus(false);
            }
        }
    }

    /// <summary>
    /// Posted to the dispatcher so the bound property is set on the UI thread whichever thread the
    /// caller is on.
    /// </summary>
    private void UpdateToolBarStatus(bool hasResult)
    {
        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
        {
            _mainViewModel.HasPerceptionResult = hasResult;
        });
    }

    /// <summary>
    /// Queries the server's page list, then walks slides 0 to slideCount-1 in order, registering
    /// each page as it goes; a failed query ends the run with no pages added.
    /// </summary>
    private async Task Start()
    {
        // Falls back to a random id with a Sia_ prefix when the file lookup gave none.
        if (_documentId is null)
        {
            _documentId = $"Sia_{Guid.NewGuid():N}";
        }
        // Counted before the first await, so the loop sees this run as in progress while the query
        // is still pending.
        Interlocked.Increment(ref _runningStarts);
        try
        {
            Log.Info($"[DocumentPerception] StartDocumentPerception for document {_documentId}");
            var queryDocumentInfoResponse = await _client.FetchDocumentInfosAsync(_documentId, DocumentType, _documentName, Uid, Token);
            if (queryDocumentInfoResponse?.Success != true)
            {
                Log.Warn("[DocumentPerception] StartDocumentPerception query document info failed");
                return;
            }
            var documentInfo = queryDocumentInfoResponse?.Data;
            int slideCount = _currentPresentation.Slides.Count;
            string tempPath = PathHelper.GetTempPath(_documentId);
            // Pages are registered only if the server has no list or no more pages than the deck
            // has slides; 12 server pages for a 10-slide deck registers nothing.
            if (documentInfo?.PageInfos is null || documentInfo.PageInfos.Count <= slideCount)
            {
                for (int i = 0; i < slideCount; i++)
                {
                    // A page the server already holds is reused without exporting a thumbnail.
                    if (documentInfo?.PageInfos?.Any(p => p.ImageIndex == i) == true)
                    {
                        var pageInfo = documentInfo.PageInfos.FirstOrDefault(p => p.ImageIndex == i);
                        lock (_pageInfosLock) _currentPageInfos.Add(new() { PageInfo = pageInfo, RuntimeDocumentId = _documentId });
                        Log.Info($"[DocumentPerception] StartDocumentPerception {_documentId} page {i} already uploaded, url: {pageInfo.ImageUrl}");
                        if (i == CurrentSlideIndex)
                        {
                            _ = StartSlidePerceptionWithDelay(i);
                        }
                    }
                    else
                    {
                        string? tempThumbfilePath;
                        try
                        {
                            // Thumbnails are kept in a temp folder per document id, so an existing
                            // file is reused instead of exported again.
                            string thumbnailPath = Path.Combine(tempPath, $"{i}{".jpg"}");
                            if (!File.Exists(thumbnailPath))
                            {
                                // Exports at 1080 px high with the width scaled by the slide's
                                // aspect ratio; a 960 by 540 slide gives 1920 by 1080.
                                _currentPresentation.Slides.Cast<Slide>().ToList()[i].Export(thumbnailPath, ".jpg", (int)(1080 * _currentPresentation.PageSetup.SlideWidth / _currentPresentation.PageSetup.SlideHeight), 1080);
                            }
                            tempThumbfilePath = thumbnailPath;
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"[DocumentPerception] StartDocumentPerception export thumbnail failed for {_documentId} page {i}", ex);
                            tempThumbfilePath = null;
                        }
                        // A page whose export failed is skipped and never registered, so the loop
                        // drops its index once no Start is running.
                        if (string.IsNullOrEmpty(tempThumbfilePath))
                        {
                            Log.Warn($"[DocumentPerception] StartDocumentPerception get thumbnail failed for {_documentId} page {i}");
                            continue;
                        }
                        // Uploads one page per request and passes the total slide count.
                        var json = await _client.SyncDocumentPagesAsync(_documentId, DocumentType, _documentName, Uid, Token, new DocumentPageInfo[] { new() { ImageIndex = i, ImagePath = tempThumbfilePath } }, slideCount);
                        Log.Info($"[DocumentPerception] StartDocumentPerception {_documentId} page {i} sync result: {json?.Success}");
                        if (json?.Success == true && json.PageInfos is not null)
                        {
                            // Only a reply with exactly one page is kept; any other count leaves
                            // the slide unregistered.
                            if (json.PageInfos?.Count == 1)
                            {
                                var pageInfo = json.PageInfos[0];
                                lock (_pageInfosLock) _currentPageInfos.Add(new() { PageInfo = pageInfo, RuntimeDocumentId = _documentId });
                            }
                        }
                    }
                    // Runs for both branches, so a current slide the server already held is
                    // scheduled twice; the second pass returns early on HasTriggerPerception.
                    if (i == CurrentSlideIndex)
                    {
                        _ = StartSlidePerceptionWithDelay(i);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("[DocumentPerception] StartDocumentPerception failed", ex);
        }
        finally
        {
            Interlocked.Decrement(ref _runningStarts);
        }
    }

    /// <summary>
    /// Queues nothing unless the user is still on the same slide after the delay, so flipping
    /// quickly past slides does not queue each one.
    /// </summary>
    private async Task StartSlidePerceptionWithDelay(int currentIndex, int delay = 500)
    {
        await Task.Delay(delay);
        if (CurrentSlideIndex == currentIndex)
        {
            // Forward pass from the current index, capped at the last slide; at index 9 of 10
            // slides only 9 is queued here.
            for (int i = currentIndex; i <= Math.Min(_currentPresentation.Slides.Count - 1, currentIndex + PreperceptionCount); i++)
            {
                _channel.Writer.TryWrite(i);
            }
            // Backward pass, stopping at index 0; at index 1 only 0 is queued.
            for (int i = currentIndex - 1; i >= Math.Max(0, currentIndex - PreperceptionCount); i--)
            {
                _channel.Writer.TryWrite(i);
            }
        }
    }

    /// <summary>
    /// A single consumer, so indices are handled strictly in the order they were queued.
    /// </summary>
    private void StartSlidePerceptionLoop()
    {
        _ = Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    var slideIndex = await _channel.Reader.ReadAsync(_cancellationTokenSource.Token);
                    // False means the page is not in the list yet, the request failed, or it
                    // threw. The loop retries every 200 ms and holds back later indices until it
                    // gets true, or drops the index if its page is missing and no Start is running.
                    while (!await StartSlidePerceptionInternal(slideIndex))
                    {
                        if (Volatile.Read(ref _runningStarts) == 0 && !TryGetPageExByIndex(_documentId, slideIndex, out _))
                        {
                            break;
                        }
                        // Cancellation from Dispose surfaces as OperationCanceledException and
                        // ends the loop.
                        await Task.Delay(200, _cancellationTokenSource.Token);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Task is cancelled, exit the loop
            }
            catch (Exception ex)
            {
                // ReadAsync on a completed channel throws ChannelClosedException, which lands here
                // once Dispose has completed the writer.
                Log.Error("[DocumentPerception] StartSlidePerceptionLoop failed", ex);
            }
        });
    }

    /// <summary>
    /// The flag is set before the request, so after a false or throwing request the next retry
    /// returns true at once; each page is sent at most once until a restart clears the list.
    /// </summary>
    private async Task<bool> StartSlidePerceptionInternal(int slideIndex)
    {
        try
        {
            if (TryGetPageExByIndex(_documentId, slideIndex, out var pageEx) && pageEx is not null)
            {
                if (pageEx.HasTriggerPerception)
                {
                    return true;
                }
                pageEx.HasTriggerPerception = true;
                Log.Info($"[DocumentPerception] StartSlidePerceptionInternal {pageEx.RuntimeDocumentId} {slideIndex}");
                return await _client.StartDocumentPerceptionAsync(pageEx.RuntimeDocumentId, Uid, Token, Source, new DocumentPageInfo[] { pageEx.PageInfo });
            }
        }
        catch (Exception ex)
        {
            Log.Error($"[DocumentPerception] StartSlidePerceptionInternal failed for {_documentId} {slideIndex}", ex);
        }
        return false;
    }

    /// <summary>
    /// Under the lock, returns the first entry whose runtime id equals _documentId and whose image
    /// index matches.
    /// </summary>
    private bool TryGetPageExByIndex(string documentId, int slideIndex,
        [NotNullWhen(true)] out DocumentPageInfoEx? pageEx)
    {
        pageEx = null;
        if (string.IsNullOrEmpty(documentId))
        {
            return false;
        }
        lock (_pageInfosLock)
        {
            if (_currentPageInfos.Any(p => p.RuntimeDocumentId == _documentId && p.PageInfo.ImageIndex == slideIndex))
            {
                pageEx = _currentPageInfos.First(p => p.RuntimeDocumentId == _documentId && p.PageInfo.ImageIndex == slideIndex);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Completes the channel and unhooks the handlers before cancelling the loop; a Start already
    /// running has no token and runs to its end.
    /// </summary>
    public void Dispose()
    {
        _channel.Writer.TryComplete();
        _mainViewModel.PropertyChanged -= MainViewModelOnPropertyChanged;
        _client.DocumentPerceptionStatusChanged -= OnDocumentStatusChanged;
        _client.RestartDocumentPerception -= OnRestartDocumentPerception;
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource.Dispose();
    }

    /// <summary>
    /// Shows results for the current slide index only; the click point is passed as a RelativePoint
    /// when given, and failures are logged, not thrown.
    /// </summary>
    public async Task ShowPerceptionResult(Point? point)
    {
        if (string.IsNullOrEmpty(_documentId))
        {
            return;
        }
        try
        {
            int page = CurrentSlideIndex;
            Log.Info($"[DocumentPerception] ShowPerceptionResult for document {_documentId} {page}");
            RelativePoint clickPoint = point is null ? null : new RelativePoint(point.Value.X, point.Value.Y);
            await _client.ShowDocumentPerceptionResultAsync(_documentId, [new DocumentPageInfo() { ImageIndex = page }], clickPoint);
        }
        catch (Exception ex)
        {
            Log.Error("[DocumentPerception] ShowPerceptionResult failed", ex);
        }
    }
}
