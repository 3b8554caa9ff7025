/*
 * Connects PowerPoint slide-show events to the assistant's WPF windows. Events come in through
 * PptApplicationEventBridge and swap the tracked SlideShowWindow and Presentation COM references.
 * UI work is then queued on the dispatcher to show, refresh or hide MainWindow and its ink board
 * window. Page, pen and exit commands go to SlideShowController. SlideShowController and
 * SyncPowerPointStateHandler read the live show window and service state through delegates, not
 * copies. The _disposed flag gates the PowerPoint event handlers and makes cleanup run once,
 * whether it comes from Dispose or from the last presentation closing.
 */
using System.Windows;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.PptAssistant.UI;
using Sytazo.IxvaVex.Utils;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using SlideShowWindow = Microsoft.Office.Interop.PowerPoint.SlideShowWindow;
using Window = System.Windows.Window;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    internal abstract class PptServiceBase : IPptService, IDisposable
    {
        private readonly SyncPowerPointStateHandler _syncPowerPointStateHandler;
        private readonly SlideShowController _slideShowController;
        private readonly PerceptionCoordinator _perceptionCoordinator;
        private readonly PptApplicationEventBridge _eventBridge;
        /// <summary>
        /// Holds 0 while the service is live and 1 once it is disposed. It is written only through
        /// Interlocked.Exchange, so concurrent disposal paths resolve to a single winner.
        /// </summary>
        private int _disposed;
        /// <summary>
        /// 原子重入守卫，保证最多只跑一个 SlideShowBegin handler。
        /// </summary>
        private int _reentryGuard;
        
        /// <summary>
        /// Builds the view model, windows and collaborators and attaches all four handlers before
        /// Subscribe is called at the end.
        /// </summary>
        protected PptServiceBase(Application app, ILogTracer logTracer)
        {
            App = app;
            Log = logTracer;
            ViewModel = new MainViewModel();
            SlideService = new SlideService(logTracer);
            MainWindow = new MainWindow(ViewModel, SlideService);
            MainWindow.PreWarm();
            MainWindow.CancelInitializedLoading += OnCancelInitializedLoading;
            // The lambda reads CurrentSlideShowWindow on every call, so the handler sees the
            // window set by later SlideShowBegin events and sees null after it is released.
            _syncPowerPointStateHandler = new SyncPowerPointStateHandler(logTracer, MainWindow, ViewModel, () => CurrentSlideShowWindow);
            _slideShowController = new SlideShowController(
                Log,
                MainWindow,
                ViewModel,
                () => CurrentSlideShowWindow,
                () => SyntacticSugar.IgnoreComException(Log, () => App.HWND, 0),
                () => IsEmptyService,
                () => IsDisposed,
                () => PowerPointType);
            _perceptionCoordinator = new PerceptionCoordinator(logTracer, ViewModel);

            // 应用级事件统一走 PptApplicationEventBridge 挂载，
            // 具体的业务响应逻辑（slide 变更、CloseFinal 清理等）在本类里实现。
            _eventBridge = new PptApplicationEventBridge(logTracer, app);
            _eventBridge.SlideShowBegin += OnAppSlideShowBegin;
            _eventBridge.SlideShowEnd += OnAppSlideShowEnd;
            _eventBridge.SlideShowNextSlide += OnSlideShowNextSlide;
            _eventBridge.PresentationCloseFinal += OnPresentationCloseFinal;
            _eventBridge.Subscribe();
        }
        
        public abstract PowerPointType PowerPointType { get; }
        
        public PowerPointStatus PowerPointStatus { get; private set; }

        protected ILogTracer Log { get; }
        
        protected Application App { get; }
        
        protected MainViewModel ViewModel { get; }
        
        protected MainWindow MainWindow { get; }
        
        protected SlideService SlideService { get; }

        protected SlideShowWindow? CurrentSlideShowWindow
        {
            get;
            private set;
        }

        protected Presentation? CurrentPresentation
        {
            get;
            private set;
        }

        /// <summary>
        /// Volatile.Read makes a flag set by Interlocked.Exchange on another thread visible here.
        /// </summary>
        public bool IsDisposed => Volatile.Read(ref _disposed) == 1;

        /// <summary>
        /// 判断当前 PPT 是否不再管理任何 Presentation
        /// </summary>
        public bool IsEmptyService => SyntacticSugar.IgnoreComException(Log, () => App.Presentations.Count == 0, false);

        /// <summary>初始化：若已有放映窗口则接入放映。</summary>
        public void Initialize()
        {
            // Handles a show that was already running when the service was created, because no
            // SlideShowBegin event will arrive for it.
            SyntacticSugar.IgnoreException(Log, () =>
            {
                SlideShowWindows slideShowWindows = App.SlideShowWindows;
                try
                {
                    // COM collections are 1-based, so index 1 is the first show window. That
                    // window object is kept by OnAppSlideShowBegin as CurrentSlideShowWindow; only
                    // the collection wrapper is released below.
                    if (slideShowWindows.Count > 0) OnAppSlideShowBegin(slideShowWindows[1]);
                }
                finally
                {
                    ComHelper.SafeRelease(slideShowWindows, Log, "Initialize.SlideShowWindows");
                }
            });
        }

        /// <summary>获取当前PPT信息。</summary>
        public PowerPointInfo GetPowerPointInfo()
        {
            // The refresh is started without waiting for it, so the returned values are what the
            // ViewModel holds right now, possibly before the refresh lands.
            UpdateSlideViewModelInfoAsync(false);            
            return new PowerPointInfo
            {
                CurrentSlideIndex = ViewModel.CurrentSlidePageNumber,
                SlideCount        = ViewModel.SlideCount,
                PptTitle          = ViewModel.PptName,
                PowerPointType    = PowerPointType,
                PowerPointStatus  = PowerPointStatus,
            };
        }

        /// <summary>上翻页。</summary>
        public void PreviousPage() => _slideShowController.Previous();

        /// <summary>下翻页。</summary>
        public void NextPage() => _slideShowController.Next();

        /// <summary>跳转到指定索引的Slide。</summary>
        public void GotoSlide(int index) => _slideShowController.Goto(index);

        /// <summary>切换为指针/激光笔模式。</summary>
        public void GotoSelectMode() => _slideShowController.GotoSelectMode();

        /// <summary>切换为画笔模式。</summary>
        public void GotoPenMode(System.Windows.Media.Color? penColor) => _slideShowController.GotoPenMode(penColor);

        /// <summary>切换为橡皮模式。</summary>
        public void GotoEraserMode() => _slideShowController.GotoEraserMode();
        
        /// <summary>退出展示。</summary>
        public Task ExitAsync() => _slideShowController.ExitAsync();

        /// <summary>激活主窗口。</summary>
        public void SetCurrentSlideShowWindowForeground() => _slideShowController.SetForeground();

        /// <summary>异步把当前演示文档的缩略图与备注同步到 ViewModel（fire-and-forget）。</summary>
        public void UpdateSlideViewModelInfoAsync(bool isUpdateThumbnails)
        {
            SyntacticSugar.IgnoreException(Log, () =>
            {
                // CurrentPresentation is set only while a show is tracked, so outside a show this
                // does nothing.
                if (CurrentPresentation == null) return;
                // The task is discarded, so its completion and failures are not observed here.
                _ = SlideService.UpdateSlideViewModelInfoAsync(CurrentPresentation, ViewModel, isUpdateThumbnails).ConfigureAwait(false);
            });
        }

        /// <summary>请求显示当前Slide的AI解析结果。</summary>
        public Task ShowPerceptionResult(Point? relativePoint)
            => _perceptionCoordinator.ShowPerceptionResultAsync(relativePoint, CurrentPresentation);

        /// <summary>显示分享弹窗。</summary>
        public void Share()
        {
            SyntacticSugar.IgnoreExceptionAsync(Log, async () =>
            {
                // Share needs a tracked presentation; outside a show nothing is shown.
                if (CurrentPresentation == null) return;
                await MainWindow.ShowSlideShareAsync(CurrentPresentation);
            });
        }

        private void OnCancelInitializedLoading(object? sender, EventArgs e)
        {
            SyntacticSugar.IgnoreException(Log, () =>
            {
                // Cancels the running SlideService operation, hides the window after a 500 ms
                // delay without waiting, and reactivates the show window if there is one.
                SlideService.CancelCurrentOperation();
                _ = MainWindow.CleanHideAsync(delay: 500).ConfigureAwait(false);
                CurrentSlideShowWindow?.Activate();
            });
        }

        #region PowerPoint事件

        /// <summary>
        /// 由 PptApplicationEventBridge 转发上来，处理投影放映开始。
        /// </summary>
        protected void OnAppSlideShowBegin(SlideShowWindow wn)
        {
            Log.Info($"[SlideShowBegin] dispatch tid={Environment.CurrentManagedThreadId} disposed={IsDisposed}");
            if (IsDisposed) return;
            // Only the caller that flips the guard from 0 to 1 proceeds; a concurrent second call
            // logs and returns. The guard is cleared in finally once the synchronous part ends, so
            // it does not cover the UI work queued with InvokeAsync below.
            if (Interlocked.CompareExchange(ref _reentryGuard, 1, 0) != 0)
            {
                Log.Info("[SlideShowBegin] reentry ignored");
                return;
            }
            try
            {
                SyntacticSugar.IgnoreException(Log, () =>
                {
                    PptReporter.ReportEvent("PPT_ShowBegin");
                    // Status moves Display on begin, Edit on end, and Unavailable on the final
                    // close.
                    PowerPointStatus = PowerPointStatus.Display;
                    // 切换 slideshow 实例时先释放上一对 COM 引用，否则多次放映叠加会泄漏。
                    ReleaseCurrentComObjects();
                    // The passed window is now owned here and released by the next
                    // ReleaseCurrentComObjects call.
                    CurrentSlideShowWindow = wn;
                    CurrentPresentation = wn.Presentation;

                    // This block runs later on the dispatcher thread, so it rechecks IsDisposed
                    // because cleanup may have run in between. With no WPF Application the whole
                    // block is skipped.
                    _ = System.Windows.Application.Current?.Dispatcher.InvokeAsync(async () =>
                    {
                        if (IsDisposed) return;
                        MainWindow.MainInkBoardWindow.SetFullScreenMode(true);
                        MainWindow.MainInkBoardWindow.Show();
                        MainWindow.SetFullScreenMode(true);
                        MainWindow.Show();
                        MainWindow.Initialize();
                        MainWindow.Activate();
                        UpdateSlideViewModelInfoAsync(false);
                        SetCurrentShowPosition(wn);
                        // Enabled only after the windows and page number are set. It is disabled
                        // again on SlideShowEnd and in cleanup.
                        _syncPowerPointStateHandler.IsEnabled = true;
                        _slideShowController.SetForeground();
                        _slideShowController.UpdateScreenOfWindow();
                        PptAssistantEvents.RaiseSlideShowBeginEvent(this, EventArgs.Empty);
                        // The property is read again because another event may have replaced or
                        // cleared it since this block was queued.
                        Presentation? pres = CurrentPresentation;
                        if (pres != null)
                            await _perceptionCoordinator.OnSlideShowBeginAsync(pres);
                    });
                });
            }
            finally
            {
                Interlocked.Exchange(ref _reentryGuard, 0);
            }
        }

        protected void OnSlideShowNextSlide(SlideShowWindow wn)
        {
            if (IsDisposed) return;
            SyntacticSugar.IgnoreException(Log, () =>
            {
                // Recomputes the page number from the window's view first, so the event carries
                // the new page together with the current SlideCount.
                SetCurrentShowPosition(wn);
                PptAssistantEvents.RaiseSlideShowSlideChangedEvent(this, new SlideShowSlideChangedEventArgs(ViewModel.CurrentSlidePageNumber, ViewModel.SlideCount));
            });
        }

        /// <summary>
        /// 由 PptApplicationEventBridge 转发上来，处理投影放映结束。
        /// 这里先同步释放 PPT COM 引用，再把剩余的 dispatcher 工作排上去。
        /// </summary>
        protected async void OnAppSlideShowEnd(Presentation pres)
        {
            // Because this is async void, the outer catch logs anything that escapes instead of
            // letting it reach the synchronization context.
            try
            {
                if (IsDisposed) return;
                string? endingPath = SyntacticSugar.IgnoreComException<string?>(
                    Log, () => pres.FullName, string.Empty);
                string? currentPath = SyntacticSugar.IgnoreComException<string?>(
                    Log, () => CurrentPresentation?.FullName, null);
                // Only the end of the tracked presentation is handled. The two fallbacks differ
                // (empty string versus null), so if both FullName reads fail the paths never match
                // and the event is ignored; with no tracked presentation, currentPath is null and
                // a real path never matches it.
                if (!string.Equals(endingPath, currentPath, StringComparison.Ordinal)) return;

                // SlideShowEnd 不带 wn 参数，需要自己从 App.SlideShowWindows 里找剩余的放映窗口，
                // 并用 HWND 排除正在结束的那个，否则会误把它当成仍活跃的放映窗口。
                int? endedShowHwnd = SyntacticSugar.IgnoreComException<int?>(
                    Log, () => CurrentSlideShowWindow?.HWND, null);

                SyntacticSugar.IgnoreException(Log, () =>
                {
                    PptReporter.ReportEvent("PPT_ShowEnd");
                    PowerPointStatus = PowerPointStatus.Edit;
                    _syncPowerPointStateHandler.IsEnabled = false;
                    SlideService.CancelCurrentOperation();
                }, memberName: nameof(OnAppSlideShowEnd));

                // Checked again because cleanup may have started while the state changes above
                // ran.
                if (IsDisposed) return;

                SyntacticSugar.IgnoreException(Log, () =>
                {
                    // Releasing clears CurrentSlideShowWindow, which is why its HWND had to be
                    // captured before this point.
                    ReleaseCurrentComObjects();
                    SlideShowWindows remainingWindows = App.SlideShowWindows;
                    try
                    {
                        // With one show window or none, the else branch hides the UI and raises
                        // the end event. With more than one, the code looks for a window still
                        // running.
                        if (remainingWindows.Count > 1)
                        {
                            SlideShowWindow? next = null;
                            for (int i = 1; i <= remainingWindows.Count; i++)
                            {
                                SlideShowWindow wn = remainingWindows[i];
                                // A window whose HWND equals the ended one is released and
                                // skipped, and the first other window is kept. Example: windows
                                // with HWND 100 and 200 and an ended HWND of 100 pick 200. If that
                                // HWND could not be read, the first window is taken.
                                if (endedShowHwnd.HasValue && wn.HWND == endedShowHwnd.Value)
                                {
                                    ComHelper.SafeRelease(wn, Log, "SlideShowEnd.skip");
                                    continue;
                                }
                                next = wn;
                                break;
                            }
                            if (next != null)
                            {
                                SlideShowWindow captured = next;
                                System.Windows.Threading.Dispatcher? dispatcher = System.Windows.Application.Current?.Dispatcher;
                                // Ownership of the captured window passes to OnAppSlideShowBegin
                                // on the dispatcher. When no dispatcher can run it, the reference
                                // is released here instead.
                                if (dispatcher == null || dispatcher.HasShutdownStarted)
                                {
                                    ComHelper.SafeRelease(captured, Log, "SlideShowEnd.noDispatcher");
                                    return;
                                }
                                dispatcher.InvokeAsync(() =>
                                {
                                    OnAppSlideShowBegin(captured);
                                }).Task.ContinueWith(t =>
                                {
                                    // A faulted or cancelled dispatcher operation releases the
                                    // captured reference on a thread-pool thread.
                                    if (t.IsFaulted || t.IsCanceled)
                                        ComHelper.SafeRelease(captured, Log, "SlideShowEnd.dispatcherFailed");
                                }, TaskScheduler.Default);
                                // Returns without hiding the window or raising the end event; the
                                // queued OnAppSlideShowBegin takes the UI over for the remaining
                                // show.
                                return;
                            }
                        }
                        else
                        {
                            System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                            {
                                // The hide is delayed by 500 ms and not awaited, and the end event
                                // is raised right after it is started.
                                MainWindow.CleanHideAsync(delay: 500).ConfigureAwait(false);
                                PptAssistantEvents.RaiseSlideShowEndEvent(this, EventArgs.Empty);
                            });
                        }
                    }
                    finally
                    {
                        // Runs on every path, including the early returns above, so the collection
                        // wrapper is always released.
                        ComHelper.SafeRelease(remainingWindows, Log, "SlideShowEnd.SlideShowWindows");
                    }
                }, memberName: nameof(OnAppSlideShowEnd));
            }
            catch (Exception ex)
            {
                Log.Error($"处理 SlideShowEnd 事件时发生异常: {ex}");
            }
        }

        /// <summary>
        /// 由 PptApplicationEventBridge 转发上来，处理多页面关闭情况。
        /// </summary>
        protected void OnPresentationCloseFinal(Presentation pres)
        {
            if (IsDisposed) return;
            SyntacticSugar.IgnoreException(Log, () =>
            {
                // Acts only when exactly one presentation remains. A failed Count read gives -1
                // and skips.
                if (SyntacticSugar.IgnoreComException(Log, () => App.Presentations.Count, -1) != 1) return;
                Presentation? active = SyntacticSugar.IgnoreComException<Presentation?>(Log, () => App.ActivePresentation, null);
                // Reference equality of the two wrappers decides whether the closing presentation
                // is the active one. The active reference is released before the result is used.
                bool match = active != null && ReferenceEquals(active, pres);
                ComHelper.SafeRelease(active, Log, "CloseFinal.ActivePresentation");
                if (!match) return;

                Log.Info("当前Presentations数目为1，且是当前正在被关闭的Presentation，清理Service和COM资源……");
                // Sets _disposed, so every later PowerPoint event handler returns early.
                TryCleanComObject();
                PowerPointStatus = PowerPointStatus.Unavailable;
                PptAssistantEvents.RaiseCloseFinalEvent(this, EventArgs.Empty);
            });
        }

        #endregion

        /// <summary>根据 SlideShowWindow 的当前 CurrentShowPosition 更新页码。</summary>
        private void SetCurrentShowPosition(SlideShowWindow wn)
        {
            SyntacticSugar.IgnoreException(Log, () =>
            {
                using var viewScope = ComScope.Wrap(wn.View);
                if (viewScope.Value == null) return;
                int index = viewScope.Value.CurrentShowPosition;
                // Clamps the show position into 1..SlideCount. Examples: a position of 0 becomes
                // 1, and 15 with SlideCount 12 becomes 12.
                if (index <= 0)
                {
                    index = 1;
                }
                else if (index > ViewModel.SlideCount)
                {
                    index = ViewModel.SlideCount;
                }

                ViewModel.CurrentSlidePageNumber = index;
            });
        }

        /// <summary>
        /// 释放 CurrentSlideShowWindow / CurrentPresentation 两个 PowerPoint COM 引用并置空。
        /// 切换 slideshow 实例或退出前各调用一次，避免残留引用导致资源泄漏。
        /// </summary>
        private void ReleaseCurrentComObjects()
        {
            SlideShowWindow? window = CurrentSlideShowWindow;
            Presentation? pres = CurrentPresentation;
            // The properties are cleared before the objects are released, so the getters and the
            // delegates given to collaborators do not hand out a reference while it is being
            // released.
            CurrentSlideShowWindow = null;
            CurrentPresentation = null;
            ComHelper.Release(window, Log, "CurrentSlideShowWindow");
            ComHelper.Release(pres, Log, "CurrentPresentation");
        }

        #region IDisposable

        public void Dispose()
        {
            // Exchange returns the old value, so only the first of Dispose or TryCleanComObject
            // runs the cleanup.
            if (Interlocked.Exchange(ref _disposed, 1) == 1) return;
            Log.Info("当前Service被主动注销.");
            TryCleanComObjectCore();
        }

        private void TryCleanComObject()
        {
            // Uses the same once-only gate as Dispose. It is reached from the final-close handler
            // and skips Dispose's log line.
            if (Interlocked.Exchange(ref _disposed, 1) == 1) return;
            TryCleanComObjectCore();
        }

        /// <summary>被动触发或主动触发清理COM对象。</summary>
        private void TryCleanComObjectCore()
        {
            Log.Info("清理COM对象中……");
            // The event bridge is disposed first, before the objects its handlers use are torn
            // down.
            _eventBridge.Dispose();
            // Each teardown step has its own IgnoreException wrapper, so the steps are handled
            // independently.
            SyntacticSugar.IgnoreException(Log, () =>
            {
                _syncPowerPointStateHandler.IsEnabled = false;
                _syncPowerPointStateHandler.Dispose();
            });
            SyntacticSugar.IgnoreException(Log, () => _perceptionCoordinator.Dispose());
            SyntacticSugar.IgnoreException(Log, () =>
            {
                // Closing is queued to the dispatcher. The IsClosed check skips a window that is
                // already closed, and the loading handler is detached before Close.
                System.Windows.Application.Current?.Dispatcher.InvokeAsync(() =>
                {
                    if (!MainWindow.IsClosed)
                    {
                        MainWindow.CancelInitializedLoading -= OnCancelInitializedLoading;
                        MainWindow.Close();
                    }
                });
            });
            SyntacticSugar.IgnoreException(Log, () =>
            {
                ReleaseCurrentComObjects();
                // The Application reference is released after the window and presentation
                // references that came from it.
                ComHelper.Release(App, Log, "Application");
            });
            // Runs last, after every individual release above.
            ComHelper.ForceReleaseAll();
            Log.Info("清理COM对象结束.");
        }

        #endregion
    }
}
