/*
 * Hosts the slide show overlay: the control view with the side slide managers and the bottom
 * toolbar, an inner board, and a separately created ink board window that shares the same view
 * model. Initialize shows the overlay with a timer-driven loading bar, ShowSlideShareAsync runs a
 * share with its own progress view and then shows a QR window, and CleanHideAsync clears and hides
 * everything. Show and hide are done with storyboards whose completion handlers clear their
 * animations. Closing either window closes the other, with IsClosed guarding against repeated
 * teardown.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Sytazo.Escort;
using Sytazo.Windows.Controls;
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.PptAssistant.PptService;
using Sytazo.IxvaVex.Utils;
using Microsoft.Office.Interop.PowerPoint;
using UserControl = System.Windows.Controls.UserControl;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : SafeWindow
    {
        /// <summary>
        /// Loading bar value, counted from 0 to 100 by the timer ticks.
        /// </summary>
        private int _progress;
        private readonly DispatcherTimer _timer; // observing loading view area;
        private readonly MainViewModel _viewModel;
        private readonly SlideService _slideService;
        private QrWindow? _qrWindow;
        private readonly Storyboard? _showControlViewStoryboard;
        private readonly Storyboard? _hideControlViewStoryboard;
        private readonly Storyboard? _showBottomToolBarStoryboard;
        private readonly Storyboard? _hideBottomToolBarStoryboard;
        /// <summary>
        /// The user's expand or collapse choice for the bottom toolbar, kept apart from the
        /// visibility of the whole control view so that showing the view again respects a collapsed
        /// toolbar.
        /// </summary>
        private bool _isBottomToolbarVisible = true;
        private bool _isPreWarmed;
        /// <summary>
        /// Kept for the showing-changed handler, which reads the current state from it.
        /// </summary>
        private IConnectionWindowManager? _connectionWindowManager;

        internal MainWindow(MainViewModel viewModel, SlideService slideService)
        {
            // The ink board window is built before InitializeComponent and gets the same view
            // model, so bindings in both windows observe one state.
            MainInkBoardWindow = new MainInkBoardWindow()
            {
                DataContext = viewModel,
            };

            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
            _slideService = slideService;
            _timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(3),
            };
            _timer.Tick += TimerOnTick;
            _showControlViewStoryboard = Resources["Storyboard.ShowControlView"] as Storyboard;
            _hideControlViewStoryboard = Resources["Storyboard.HideControlView"] as Storyboard;
            _showBottomToolBarStoryboard = Resources["Storyboard.ShowBottomToolBar"] as Storyboard;
            _hideBottomToolBarStoryboard = Resources["Storyboard.HideBottomToolBar"] as Storyboard;

            Closed += OnClosed;
            SizeChanged += OnSizeChanged;
            // Closing the ink board also closes this window. The close is dispatched at Send
            // priority and skipped once IsClosed is set, which stops the two close paths from
            // reentering each other.
            MainInkBoardWindow.Closed += (sender, e) =>
            {
                // 鼠标右键暂停PPT的放映后放映被关闭时，MainInkBoardWindow窗口也需随之关闭
                Dispatcher.InvokeAsync(() =>
                {
                    if (!IsClosed)
                    {
                        Close();
                    }
                }, DispatcherPriority.Send);
            };

            // The view model receives commands that clear the current ink board slide and the
            // inner board canvas, so it can trigger both without holding the windows.
            _viewModel.ClearMainInkBoard = new ActionCommand(() => MainInkBoardWindow.ClearCurrentSlide());
            _viewModel.ClearInnerBoard = new ActionCommand(() => InnerBoard.ClearInkCanvas());
        }

        /// <summary>
        /// 主画板主画板窗口
        /// </summary>
        public MainInkBoardWindow MainInkBoardWindow { get; }

        public void PreWarm()
        {
            // Runs at most once: the flag is set before the attempt, so a failed attempt is not
            // retried.
            if (IsClosed || _isPreWarmed)
            {
                return;
            }

            _isPreWarmed = true;

            try
            {
                // Shows the window unactivated, almost transparent, 2 by 2 pixels and far off
                // screen, forces a layout pass and hides it again, so the window has been shown
                // and laid out once before its first real show.
                ShowActivated = false;
                WindowStartupLocation = WindowStartupLocation.Manual;
                Opacity = 0.1;
                Left = -32000;
                Top = -32000;
                Width = 2;
                Height = 2;
                Show();
                UpdateLayout();
                Hide();
            }
            catch (Exception)
            {
                // Ignored.
            }
            finally
            {
                // Opacity is restored even after a failure; the position and size set above are
                // left as they are.
                Opacity = 1;
            }
        }

        private ProcessViewModel ShareProcessViewModel => _viewModel.ShareProcessViewModel;
        private ProcessViewModel InitializedProcessViewModel => _viewModel.InitializedProcessViewModel;
        public event EventHandler? CancelInitializedLoading;
        public bool IsClosed { get; private set; }

        /// <summary>
        /// 显示消息提示
        /// </summary>
        /// <param name="message"></param>
        public void ShowToast(string message)
        {
            ToastControl.ShowMessage(message);
        }

        private void ShowControlView_OnCompleted(object? sender, EventArgs e)
        {
            // Once the show animation is done, both side areas start their auto transparency
            // animation before the animations are cleared.
            LeftSlideManagerArea.PlayAutoTransparentAnimation();
            RightSlideManagerArea.PlayAutoTransparentAnimation();
            ResetAnimationState();
        }

        private void HideControlView_OnCompleted(object? sender, EventArgs e)
        {
            // Clears the visible flag only after the hide animation is done, so the view stays
            // present while it animates out.
            _viewModel!.ControlPanelViewModel.IsVisible = false;
            ResetAnimationState();
        }

        private void ResetAnimationState()
        {
            // Passing null to BeginAnimation removes the animations left on these properties, so
            // they return to their base values after a storyboard finishes.
            LeftSlideManagerArea.BeginAnimation(RenderTransformProperty, default);
            LeftSlideManagerArea.BeginAnimation(OpacityProperty, default);
            RightSlideManagerArea.BeginAnimation(RenderTransformProperty, default);
            RightSlideManagerArea.BeginAnimation(OpacityProperty, default);
            ResetBottomToolBarAnimationState();
        }

        private void ResetBottomToolBarAnimationState()
        {
            BottomToolbarArea.BeginAnimation(RenderTransformProperty, default);
            BottomToolbarArea.BeginAnimation(OpacityProperty, default);
        }


        /// <summary>
        /// 开始执行放映中进度动画
        /// </summary>
        public void Initialize()
        {
            // Resets progress, shows the loading view, brings in the control view and starts
            // tracking the connection window. The timer then counts progress from 0 to 100 in
            // steps of one per tick.
            ClearInitializedProcessData();
            InitializedProcessViewModel.IsVisible = true;
            InitializedProcessViewModel.HintText = "加载中…";
            SetControlViewVisible(true);
            ListenAppControlVisibilityChanged(true);
            _timer.Start();
        }

        private void TimerOnTick(object? sender, EventArgs e)
        {
            // On the tick after progress reaches 100 (101 ticks from 0), the timer stops, the
            // guide is offered and the loading view is hidden.
            if (_progress >= 100)
            {
                _timer.Stop();
                GuideHintControl.TryShowGuide();
                InitializedProcessViewModel.IsVisible = false;
                return;
            }

            _progress++;
            InitializedProcessViewModel.Progress = _progress;
        }

        private void InitializedLoadingViewControl_OnCancel(object sender, RoutedEventArgs e)
        {
            // Cancelling stops the timer, hides the loading view and the control view, resets
            // progress, and then informs subscribers, passing on the original sender and
            // arguments.
            _timer.Stop();
            InitializedProcessViewModel.IsVisible = false;
            SetControlViewVisible(false);
            ClearInitializedProcessData();

            CancelInitializedLoading?.Invoke(sender, e);
        }

        private void ClearInitializedProcessData()
        {
            _progress = 0;
            InitializedProcessViewModel.Progress = 0;
            InitializedProcessViewModel.HintText = string.Empty;
        }

        /// <summary>
        /// 分享Ppt
        /// </summary>
        /// <param name="presentation"></param>
        /// <returns></returns>
        internal async Task ShowSlideShareAsync(Presentation presentation)
        {
            // The progress callback writes each reported value into the share view model. Once the
            // task completes the progress view is closed, and then either the QR window opens with
            // the returned path or the message, if any, is shown as a toast.
            ShowShareProcess();
            var result = await _slideService.ShareAsync(presentation, MainInkBoardWindow.InkBoard, progress => { _viewModel.ShareProcessViewModel.Progress = progress; });
            CloseShareProcess();
            if (result.Success)
            {
                ShowQrCodeWindow(result.QrCodePath!);
            }
            else if (result.Message != null)
            {
                ShowToast(result.Message);
            }
        }

        private void ShowShareProcess()
        {
            ClearShareProcessViewModel();
            ShareProcessViewModel.IsVisible = true;
            ShareProcessViewModel.HintText = "创建二维码中...";
        }

        private void CloseShareProcess()
        {
            // Returns early if the view is already hidden, for example after the user cancelled
            // the share, which hides it and clears its data itself.
            if (!ShareProcessViewModel.IsVisible)
            {
                return;
            }

            ShareProcessViewModel.IsVisible = false;
            ClearShareProcessViewModel();
        }

        private void ShowQrCodeWindow(string qrCodePath)
        {
            // Created once, owned by this window, and reused for later shares.
            if (_qrWindow == null)
            {
                _qrWindow = new QrWindow()
                {
                    Owner = this
                };
            }
            _qrWindow.SetFullScreenMode(true);
            _qrWindow.Show(qrCodePath);
        }

        private void ShareLoadingViewControl_OnCancel(object sender, RoutedEventArgs e)
        {
            // Cancels the running service operation and hides and resets the progress view at
            // once, without waiting for the share task to finish.
            _slideService.CancelCurrentOperation();
            ShareProcessViewModel.IsVisible = false;
            ClearShareProcessViewModel();
        }

        private void ClearShareProcessViewModel()
        {
            ShareProcessViewModel.Progress = 0;
            ShareProcessViewModel.HintText = string.Empty;
        }

        public async Task CleanHideAsync(int delay = 500)
        {
            // Clears the ink on every slide and the inner board, then hides the inner board, the
            // QR content, the share progress, the control view and the guide.
            MainInkBoardWindow.ClearAllSlides();
            InnerBoard.ClearInkCanvas();

            HideInnerBoard();

            _qrWindow?.HideContent();
            CloseShareProcess();
            SetControlViewVisible(false);
            GuideHintControl.HideGuide();

            // The window itself is hidden only after the delay (500 ms by default), so the hide
            // storyboards started above have that long to play while it is still visible.
            await Task.Delay(delay);

            try
            {
                Hide();
            }
            catch (OutOfMemoryException oom)
            {
                // An OutOfMemoryException from Hide is logged if possible, ignoring any logging
                // failure, and then FailFast ends the process; other exceptions propagate to the
                // caller.
                try
                {
                    Log.Fatal("MainWindow.CleanHideAsync OutOfMemoryException", oom);
                }
                catch
                {
                    // Ignored.
                }
                Environment.FailFast("MainWindow.CleanHideAsync OutOfMemoryException", oom);
            }
            // The ink board window is hidden last, after this window.
            MainInkBoardWindow.Hide();
        }

        public void HideInnerBoard()
        {
            if (_viewModel.IsInnerBoardVisible)
            {
                InnerBoard.HideInnerBoardAfterAnimation();
            }
        }

        private void BottomToolbarArea_OnInnerBoardClick(object sender, RoutedEventArgs e)
        {
            // Toggles the inner board: closing goes through its hide animation, while opening only
            // sets the view model flag that the bindings react to.
            if (_viewModel.IsInnerBoardVisible)
            {
                PptReporter.ReportEvent("PPT_BottomRegion_CloseInnerBoard");
                InnerBoard.HideInnerBoardAfterAnimation();
            }
            else
            {
                PptReporter.ReportEvent("PPT_BottomRegion_OpenInnerBoard");
                _viewModel.IsInnerBoardVisible = true;
            }
        }

        private async void BottomArea_OnMagnifierClick(object sender, RoutedEventArgs e)
        {
            PptReporter.ReportEvent("PPT_BottomRegion_Magnifier");
            // Hides the control view, creates a full-screen magnifier, waits 500 ms and shows it
            // modally. The control view returns only after the dialog closes, because ShowDialog
            // blocks until then.
            SetControlViewVisible(false);
            var magnifierWindow = new MagnifierWindow(this);
            magnifierWindow.SetFullScreenMode(true);
            await Task.Delay(500);
            magnifierWindow.ShowDialog();
            SetControlViewVisible(true);
        }

        private void LeftSlideManagerArea_OnSlideManagerClick(object sender, RoutedEventArgs e)
        {
            SlideThumbnailView.ShowThumbnailList(HorizontalAlignment.Left);
        }

        private void RightSlideManagerArea_OnSlideManagerClick(object sender, RoutedEventArgs e)
        {
            SlideThumbnailView.ShowThumbnailList(HorizontalAlignment.Right);
        }

        private void SlideThumbnailView_OnThumbnailsListClosed(object sender, EventArgs e)
        {
            // Closing the thumbnail list cancels whatever operation the slide service is running.
            _slideService.CancelCurrentOperation();
        }

        private void OnClosed(object? sender, EventArgs e)
        {
            // Teardown runs only on the first close: the inner board is disposed, the connection
            // listener is removed and the ink board window is closed through the dispatcher. The
            // QR window is closed on every call.
            if (!IsClosed)
            {
                InnerBoard.Dispose();
                ListenAppControlVisibilityChanged(false);

                // 开启笔迹到下一页后关闭调出的设置工具栏时，画板也需关闭
                Dispatcher.InvokeAsync(() => MainInkBoardWindow.Close(), DispatcherPriority.Send);
            }
            IsClosed = true;
            _qrWindow?.Close();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The inner board's start position is 1.2 times the window height above the top, for
            // example -1296 for a height of 1080, and it follows every resize.
            InnerBoard.InitializeY = -ActualHeight * 1.2;
        }

        private void SetControlViewVisible(bool isVisible)
        {
            if (isVisible)
            {
                // Showing sets the visible flag first, so the view is present while the show
                // storyboard plays, and stops any hide storyboard that is still running.
                _viewModel.ControlPanelViewModel.IsVisible = true;
                _hideControlViewStoryboard?.Stop();
                _showControlViewStoryboard?.Begin();
                if (_isBottomToolbarVisible)
                {
                    ExpandButton.Visibility = Visibility.Collapsed;
                    // The expand button is hidden while the toolbar animates in; if the user
                    // collapsed the toolbar, only the expand button is shown.
                    _showBottomToolBarStoryboard?.Stop();
                    _showBottomToolBarStoryboard?.Begin();
                }
                else
                {
                    ExpandButton.Visibility = Visibility.Visible;
                }
            }
            else if (_viewModel!.ControlPanelViewModel.IsVisible)
            {
                // Hiding only applies when the view is currently visible. With a hide storyboard,
                // the flag is cleared in its completion handler; without one, it is cleared at
                // once.
                if (_hideControlViewStoryboard != null)
                {
                    _showControlViewStoryboard?.Stop();
                    _hideControlViewStoryboard?.Begin();
                }
                else
                {
                    _viewModel.ControlPanelViewModel.IsVisible = false;
                }
                // An expanded toolbar animates out with the rest; a collapsed toolbar has only its
                // expand button, which is collapsed here.
                if (_isBottomToolbarVisible)
                {
                    _showBottomToolBarStoryboard?.Stop();
                    _hideBottomToolBarStoryboard?.Begin();
                }
                else
                {
                    ExpandButton.Visibility = Visibility.Collapsed;
                }
            }

            // The thumbnail list is hidden on every call, whichever way visibility changes.
            SlideThumbnailView.HideThumbnailList(true);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With Alt held, WPF reports the pressed key in SystemKey. Alt+Space and Alt+F4 are
            // marked handled and returned before base.OnKeyDown runs.
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                e.Handled = true;
                return;
            }

            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                e.Handled = true;
                return;
            }

            // Escape exits; PageUp, Left and Up go to the previous page; PageDown, Right and Down
            // go to the next. All other keys fall through to the base handling below.
            if (e.Key == Key.Escape)
            {
                PptAssistantCommands.Exit?.Execute(null);
            }
            else if (e.Key == Key.PageUp || e.Key == Key.Left || e.Key == Key.Up)
            {
                PptAssistantCommands.PreviousPage?.Execute(null);
            }
            else if (e.Key == Key.PageDown || e.Key == Key.Right || e.Key == Key.Down)
            {
                PptAssistantCommands.NextPage?.Execute(null);
            }

            base.OnKeyDown(e);
        }

        private void BottomToolbarArea_OnControlClick(object sender, RoutedEventArgs e)
        {
            // 如果当前的引导是引导开启控制面板，则执行完毕开启控制面板后隐藏引导文案
            // 隐藏引导不影响引导序列和下次启动引导文案
            GuideHintControl.OnGuideExecuted();
            // Marks the guide step as done and then raises the event that changes the QR code
            // control window's visibility, passing on the original sender and arguments.
            PptAssistantEvents.RaiseChangeQrCodeControlWindowVisibilityEvent(sender, e);
        }

        private void ListenAppControlVisibilityChanged(bool isEnabled)
        {
            // If the container has no connection window manager, the method returns and nothing is
            // hooked. The handler is always removed before it is optionally added again, so
            // repeated calls keep at most one subscription.
            var windowManager = Container.Current?.Get<IConnectionWindowManager>();
            if (windowManager == null)
            {
                return;
            }

            _connectionWindowManager = windowManager;
            windowManager.IsConnectionWindowShowingChanged -= WindowManager_IsConnectionWindowShowingChanged;
            if (isEnabled)
            {
                windowManager.IsConnectionWindowShowingChanged += WindowManager_IsConnectionWindowShowingChanged;
            }
        }

        private void WindowManager_IsConnectionWindowShowingChanged(object? sender, EventArgs e)
        {
            if (_connectionWindowManager != null)
            {
                // Keeps the toolbar's control button checked exactly while the connection window
                // is showing.
                BottomToolbarArea.ControlButton.IsChecked = _connectionWindowManager.IsConnectionWindowShowing;
            }
        }

        private void ExpandButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Expanding records the choice, plays the toolbar show animation and hides the expand
            // button at once.
            _isBottomToolbarVisible = true;
            _showBottomToolBarStoryboard?.Begin();
            ExpandButton.Visibility = Visibility.Collapsed;
        }

        private void BottomToolbarArea_OnCollapsedButtonClick(object sender, RoutedEventArgs e)
        {
            // Collapsing records the choice and plays the hide animation; the expand button
            // appears only when that animation completes.
            _isBottomToolbarVisible = false;
            _hideBottomToolBarStoryboard?.Begin();
        }

        private void ShowBottomToolBar_OnCompleted(object? sender, EventArgs e)
        {
            ResetBottomToolBarAnimationState();
        }

        private void HideBottomToolBar_OnCompleted(object? sender, EventArgs e)
        {
            // Reveals the expand button once the toolbar has animated out, then clears the toolbar
            // animations.
            ExpandButton.Visibility = Visibility.Visible;
            ResetBottomToolBarAnimationState();
        }
    }
}
