/*
 * A full-screen transparent window that hosts a photo-show board, binds its sub-views to that
 * board, switches board modes from toolbar buttons and forwards annotation state through a notify
 * channel. It also animates between a maximized board and a minimized icon shown by a companion
 * desktop window. The constructor sets the singleton view model as DataContext before
 * InitializeComponent, then InitializeStoryboard reads storyboards and key frames from XAML
 * resources and creates and shows the desktop window. ChangePhotoShowsState drives the
 * transitions: it writes computed start values into the cached key frames, then begins a
 * storyboard whose Completed handler swaps visibility and hit-testing. Closing either window
 * executes ClosePhotoShows, while Dispose unhooks both Closed handlers before closing them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Shell;
using System.Xaml;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Shell;
using Sytazo.Norvavan.PhotoShows.Platform;
using Sytazo.Compatible.Graphics.Media;
using Sytazo.Compatible.Text;
using Sytazo.Compatible.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Modes;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// PhotoShowsWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class PhotoShowsWindow : PerformanceDesktopTransparentWindow, IPhotoShowsWindow
    {
        /// <summary>
        /// _modes supplies the Selection, Eraser and remembered-mode objects used by the handlers
        /// and is handed to BoardProxy; _mobileModes is started in the constructor and stopped in
        /// Dispose.
        /// </summary>
        private readonly PhotoShowsModes _modes;
        private readonly MobilePhotoShowsModes _mobileModes;
        private Storyboard _maximizedStoryboard;
        private Storyboard _minimizedStoryboard;
        private Storyboard _iconGridOpacityStoryboard;
        /// <summary>
        /// First key frames of the storyboard animations, cached so each transition can overwrite
        /// their Value before Begin and start from positions measured at that moment.
        /// </summary>
        private DoubleKeyFrame _scaleXFromKeyFrame;
        private DoubleKeyFrame _scaleYFromKeyFrame;
        private DoubleKeyFrame _minimizedTranslateXFromKeyFrame;
        private DoubleKeyFrame _minimizedTranslateYFromKeyFrame;
        private DoubleKeyFrame _cornerRadiusXFrame;
        private DoubleKeyFrame _cornerRadiusYFrame;
        private DoubleKeyFrame _maximizedTranslateXFromKeyFrame;
        private DoubleKeyFrame _maximizedTranslateYFromKeyFrame;

        public Board Board => PhotoShowsBoard.Board;
        /// <summary>
        /// Casts ViewModel.Board, so it only works once DataContext is set and the board is a
        /// PhotoShowsBoardProxy; otherwise the cast throws.
        /// </summary>
        public PhotoShowsBoardProxy BoardProxy => (PhotoShowsBoardProxy)ViewModel.Board!;
        public IPhotoShowsViewModel ViewModel => (IPhotoShowsViewModel)DataContext;

        /// <summary>
        /// Created and shown in InitializeStoryboard; stays null only if that method has not run.
        /// </summary>
        private DesktopPhotoShowsWindow? _desktopPhotoShowsWindow;
        private readonly INotifyFromPhotoShows _notifyFromPhotoShows = Composition.Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows;

        public PhotoShowsWindow()
        {
            // DataContext is assigned before InitializeComponent so XAML bindings and the
            // ViewModel and BoardProxy properties already resolve against the view model.
            PhotoShowsViewModel viewModel = PhotoShowsViewModel.Instance;
            DataContext = viewModel;

            InitializeComponent();
            // Must follow InitializeComponent because it reads window Resources; it also opens the
            // desktop window as a side effect.
            InitializeStoryboard();

            Loaded += OnLoaded;

            // Every sub-view shares the same Board instance as this window.
            AwardedMedalView.Board = Board;
            PhotoDownloadingView.Board = Board;
            EnlargingView.Board = Board;
            PhotoThumbnailListView.Board = Board;
            PenColorSelectionView.Board = Board;

            _modes = new PhotoShowsModes(Board);
            _mobileModes = new MobilePhotoShowsModes(Board);
            _mobileModes.Start();
            // The proxy needs the mode set before mode switches are routed through it.
            BoardProxy.Modes = _modes;

            // The toolbar starts with the selection button checked, matching the initial mode.
            this.SelectionModeButton.IsChecked = true;
            Board.ModeChanged += Board_ModeChanged;
            Board.CurrentSlideChanged += Board_CurrentSlideChanged;
            BugfixUntilSytazoWindowsUpgraded();

            FullScreenHelper.StartFullScreen(this);

            Closed += PhotoShowsWindow_Closed;
        }

        private void PhotoShowsWindow_Closed(object? sender, EventArgs e)
        {
            PhotoShowsViewModel.Instance.ClosePhotoShows.Execute(null);
        }

        private void BugfixUntilSytazoWindowsUpgraded()
        {
            // Installs a chrome with a full glass frame, zero caption height and no resize border.
            WindowChrome.SetWindowChrome(this, new WindowChrome()
            {
                GlassFrameThickness = WindowChrome.GlassFrameCompleteThickness,
                CaptionHeight = 0,
                CornerRadius = default,
                ResizeBorderThickness = default,
                UseAeroCaptionButtons = false,
            });
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The palette color replaces the board ink color only when the palette holds a
            // non-default color.
            if(this.PenColorSelectionView.CurrentColor != default)
            {
                Board.GetSettings<InkBoardSettings>().InkColor = this.PenColorSelectionView.CurrentColor;
            }
        }

        private void Board_CurrentSlideChanged(object? sender, RoutedPropertyChangedEventArgs<Slide?> e)
        {
            // Entering slide index 0 stores the current mode and forces Selection; leaving it
            // restores the stored mode unless it is null or NoneMode. For example, in writing
            // mode, moving to slide 0 switches to Selection, and moving away switches back to
            // writing.
            if (Board.GetSlideIndex(e.NewValue) == 0)
            {
                _modes.LastModeInSinglePhotoSlide = Board.Mode;
                Board.Mode = _modes.Selection;
            }

            if (Board.GetSlideIndex(e.OldValue) == 0 && _modes.LastModeInSinglePhotoSlide is not null && _modes.LastModeInSinglePhotoSlide is not NoneMode)
            {
                Board.Mode = _modes.LastModeInSinglePhotoSlide;
            }
        }

        private void Board_ModeChanged(object? sender, RoutedPropertyChangedEventArgs<Mode?> e)
        {
            // Keeps the toolbar in step with mode changes made elsewhere; modes other than
            // selection and writing leave the buttons as they are.
            if (e.NewValue is PhotoShowsSelectionMode)
            {
                this.SelectionModeButton.IsChecked = true;
                return;
            }
            if (e.NewValue is PhotoShowsWritingMode)
            {
                this.PenModeButton.IsChecked = true;
                return;
            }
        }

        private void SelectionModeButton_Click(object sender, RoutedEventArgs e)
        {
            Board.Mode = _modes.Selection;
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Choose");
            _notifyFromPhotoShows.Notify("StopAnnotating", new NotifyInfo());
        }

        private async void SelectionButton_Checked(object sender, RoutedEventArgs e)
        {
            // The notification is sent only after the proxy has finished stopping annotation.
            await BoardProxy.StopAnnotatingAsync();
            _notifyFromPhotoShows.Notify("StopAnnotating", new NotifyInfo());
        }
        
        private async void PenModeButton_Click(object sender, RoutedEventArgs e)
        {
            await BoardProxy.StartAnnotatingAsync();
            InteractiveData.InjectAgency.EventReporter.ReportEvent("Picture_Display_Window_Pen");
            _notifyFromPhotoShows.Notify("StartAnnotating", new NotifyInfo());
            InkBoardSettings inkBoardSettings = Board.GetSettings<InkBoardSettings>();
            // The color is formatted with the invariant culture, and the thickness is rounded to
            // an int using .NET's default round-half-to-even, so 3.5 becomes 4 and 2.5 becomes 2.
            _notifyFromPhotoShows.Notify("SetAnnotationPen", new SetAnnotationPenInfo() { Color = inkBoardSettings.InkColor.ToString(System.Globalization.CultureInfo.InvariantCulture), Width = (int)Math.Round(inkBoardSettings.InkThickness) });
        }

        private async void PenColorSelectionView_ColorSelected(object sender, Sytazo.Windows.Controls.ValueChangedRoutedEventArgs<Color> e)
        {
            InkBoardSettings inkBoardSettings = Board.GetSettings<InkBoardSettings>();
            // The settings are updated first so BoardSettingsToInkAttributes converts the new
            // color, not the old one.
            inkBoardSettings.InkColor = e.NewValue;

            InkAttributesInfo inkAttributes = Board.BoardSettingsToInkAttributes(inkBoardSettings);
            await BoardProxy.SetAnnotationPenAsync(inkAttributes.Color, inkAttributes.Width);
            _notifyFromPhotoShows.Notify("SetAnnotationPen", new SetAnnotationPenInfo() { Color = inkAttributes.Color, Width = inkAttributes.Width });
        }

        private void EraserButton_Checked(object sender, RoutedEventArgs e)
        {
            Board.Mode = _modes.Eraser;
        }

        private void PhotoCountButton_Click(object sender, RoutedEventArgs e)
        {
            // While a continuous operation is being received, the thumbnail list is forced hidden
            // instead of toggled.
            if (this.ViewModel.IsReceivingContinuasOperation)
            {
                this.PhotoThumbnailListView.IsThumbnailListVisible = false;
                return;
            }
            this.PhotoThumbnailListView.IsThumbnailListVisible = !this.PhotoThumbnailListView.IsThumbnailListVisible;
        }

        public void Dispose()
        {

            // Both clears are started without awaiting them, so Dispose continues at once.
            BoardProxy?.ClearAsync();
            PhotoShowsViewModel.Instance.AwardedMedals.ClearAsync();

            _mobileModes.Stop();

            PhotoShowsBoard.Dispose();
            if (_desktopPhotoShowsWindow is not null)
            {
                _desktopPhotoShowsWindow.Closed -= DesktopPhotoShowsWindow_Closed;
                _desktopPhotoShowsWindow.Close();
            }

            // Unhooking this handler, and the desktop window's handler above, keeps closing from
            // Dispose from executing ClosePhotoShows again.
            Closed -= this.PhotoShowsWindow_Closed;
            ((SafeWindow)this).Close();
        }

        private void InitializeStoryboard()
        {
            // Each resource key must exist and hold a Storyboard, or the cast throws.
            _maximizedStoryboard = (Storyboard)Resources["PhotoShowsMaximizedStoryboard"];
            _minimizedStoryboard = (Storyboard)Resources["PhotoShowsMinimizedStoryboard"];
            _iconGridOpacityStoryboard = (Storyboard)Resources["IconGridOpacityStoryboard"];
            _maximizedStoryboard.Completed += MaximizedStoryboardOnCompleted;
            _minimizedStoryboard.Completed += MinimizedStoryboardOnCompleted;

            // The minimized storyboard's child order is fixed: 0 scale X, 1 scale Y, 2 translate
            // X, 3 translate Y, 4 corner radius X, 5 corner radius Y. Reordering it in XAML would
            // feed values to the wrong property.
            DoubleAnimationUsingKeyFrames? scaleXAnimation = _minimizedStoryboard.Children[0] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames? scaleYAnimation = _minimizedStoryboard.Children[1] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames? translateXAnimation = _minimizedStoryboard.Children[2] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames? translateYAnimation = _minimizedStoryboard.Children[3] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames? cornerRadiusXAnimation = _minimizedStoryboard.Children[4] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames? cornerRadiusYAnimation = _minimizedStoryboard.Children[5] as DoubleAnimationUsingKeyFrames;

            //关键帧自动创建，可以直接获取并动态调整动画
            _scaleXFromKeyFrame = scaleXAnimation!.KeyFrames[0];
            _scaleYFromKeyFrame = scaleYAnimation!.KeyFrames[0];

            _minimizedTranslateXFromKeyFrame = translateXAnimation!.KeyFrames[0];
            _minimizedTranslateYFromKeyFrame = translateYAnimation!.KeyFrames[0];

            _cornerRadiusXFrame = cornerRadiusXAnimation!.KeyFrames[0];
            _cornerRadiusYFrame = cornerRadiusYAnimation!.KeyFrames[0];

            // In the maximized storyboard, only children 2 and 3, the translations, get computed
            // start values.
            DoubleAnimationUsingKeyFrames? maximizeTranslateXAnimation = _maximizedStoryboard.Children[2] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames? maximizeTranslateYAnimation = _maximizedStoryboard.Children[3] as DoubleAnimationUsingKeyFrames;
            _maximizedTranslateXFromKeyFrame = maximizeTranslateXAnimation!.KeyFrames[0];
            _maximizedTranslateYFromKeyFrame = maximizeTranslateYAnimation!.KeyFrames[0];

            // The desktop window is created and shown together with this window and holds the
            // anchor icon used by the transitions.
            _desktopPhotoShowsWindow = new DesktopPhotoShowsWindow();
            _desktopPhotoShowsWindow.Closed += DesktopPhotoShowsWindow_Closed;
            _desktopPhotoShowsWindow.Show();
        }

        private void DesktopPhotoShowsWindow_Closed(object? sender, EventArgs e)
        {
            // Closing the desktop window shuts the whole photo show down through the same command.
            PhotoShowsViewModel.Instance.ClosePhotoShows.Execute(null);
        }

        public void ChangePhotoShowsState(WindowState windowState)
        {
            if (windowState == WindowState.Maximized)
            {
                // The translation start is taken from the desktop window's anchor icon, so the
                // board appears to grow out of that icon on the desktop window's monitor.
                UpdateIconGridLocation();
                WindowLayoutHelper.SetWindowPosToOwnerWindowMonitor(this, new WindowInteropHelper(_desktopPhotoShowsWindow!).Handle);
                _desktopPhotoShowsWindow?.DisappearStoryboard();
                _maximizedStoryboard?.Begin();
            }
            else if (windowState == WindowState.Minimized)
            {
                // The order matters: the snapshot is built while the board is still laid out, so
                // its ActualWidth and ActualHeight are real. The scale then reads the shape size
                // that CreateVisualBrush set. Only after that is the board collapsed.
                WindowLayoutHelper.SetWindowPosToOwnerWindowMonitor(_desktopPhotoShowsWindow!, new WindowInteropHelper(this).Handle);
                PhotoShowsVisualBrush.Visibility = Visibility.Visible;
                CreateVisualBrush(VisualBrushTarget);
                BoardGrid.Visibility = Visibility.Collapsed;
                CalculateCornerRadiusScale();
                Point anchorTransformPoint = this.AnchorBlock.TransformToAncestor(this).Transform(new Point(0, 0));
                CalculateTranslate(anchorTransformPoint);
                _minimizedStoryboard?.Begin();
            }
        }

        private void MinimizedStoryboardOnCompleted(object? sender, EventArgs e)
        {
            // Once shrunk, the window lets input pass through, the icon fades, and the desktop
            // window appears.
            SetTransparentHitThrough();
            _iconGridOpacityStoryboard?.Begin();
            _desktopPhotoShowsWindow?.AppearStoryboard();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only a first press of Escape with no modifiers exits the enlarged photo; auto-repeat
            // and key combinations are ignored.
            if (!e.IsRepeat && Keyboard.Modifiers == ModifierKeys.None)
            {
                switch (e.Key)
                {
                    case Key.Escape:
                        ((IPhotoShowsViewModel)DataContext).ExitEnlargePhotoCommand.Execute(null);
                        break;
                    default:
                        break;
                }
            }
        }

        private void UpdateIconGridLocation()
        {
            (Point screenPoint, Thickness thickness) = _desktopPhotoShowsWindow!.GetAnchorIconLocation();
            // The margin places IconGrid where the desktop window's icon sits, and the screen
            // point becomes the translation start.
            IconGrid.Margin = thickness;
            CalculateTranslate(screenPoint);
        }

        private void MaximizedStoryboardOnCompleted(object? sender, EventArgs e)
        {
            // This reverses the minimize setup: the live board returns, the snapshot shape hides
            // and the window takes input again.
            BoardGrid.Visibility = Visibility.Visible;
            PhotoShowsVisualBrush.Visibility = Visibility.Collapsed;
            SetTransparentNotHitThrough();
        }

        /// <summary>
        /// 使用VisualBrush须注意为每个Brush单独赋予一个VisualBrush或者进行克隆防止光刷刷失效
        /// </summary>
        /// <param name="sourceView"></param>
        private void CreateVisualBrush(FrameworkElement sourceView)
        {
            // Reuses the brush already on the shape when there is one, avoiding a new brush each
            // time the window minimizes.
            VisualBrush visualBrush = GetOrCreateVisualBrush(PhotoShowsVisualBrush);
            visualBrush.Visual = sourceView;
            visualBrush.ViewboxUnits = BrushMappingMode.Absolute;
            // The Viewbox covers the source in pixels, the Viewport fills the shape, and the shape
            // is given the source size, so the snapshot maps 1:1.
            visualBrush.Viewbox = new Rect(0, 0, sourceView.ActualWidth, sourceView.ActualHeight);
            visualBrush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
            visualBrush.Viewport = new Rect(0, 0, 1, 1);
            PhotoShowsVisualBrush.Fill = visualBrush;
            PhotoShowsVisualBrush.Width = sourceView.ActualWidth;
            PhotoShowsVisualBrush.Height = sourceView.ActualHeight;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Releasing the brush's Visual drops its reference to the source element before the
            // fill is cleared.
            if(PhotoShowsVisualBrush.Fill is VisualBrush brush)
            {
                brush.Visual = null;
            }
            PhotoShowsVisualBrush.Fill = null;
        }

        private VisualBrush GetOrCreateVisualBrush(Shape shape) => shape.Fill as VisualBrush ?? new VisualBrush();

        private void CalculateTranslate(Point point)
        {
            // Adds 10% of the anchor size. With an anchor 60 wide, X becomes point.X + 6; the
            // content scaled to 48 wide then leaves 6 on each side.
            _minimizedTranslateXFromKeyFrame.Value = point.X + AnchorBlock.Width * 0.2 / 2;
            _minimizedTranslateYFromKeyFrame.Value = point.Y + AnchorBlock.Height * 0.2 / 2;
            _maximizedTranslateXFromKeyFrame.Value = point.X + AnchorBlock.Width * 0.2 / 2;
            _maximizedTranslateYFromKeyFrame.Value = point.Y + AnchorBlock.Height * 0.2 / 2;
        }

        private void CalculateCornerRadiusScale()
        {
            double sourceWidth = PhotoShowsVisualBrush.Width;
            double sourceHeight = PhotoShowsVisualBrush.Height;
            // The content is scaled to 80% of the anchor on each axis. For a 1920×1080 source and
            // a 60×60 anchor, scale X = 48/1920 = 0.025 and scale Y = 48/1080 ≈ 0.044. The corner
            // radius is half the longer side, here 960.
            _scaleXFromKeyFrame.Value = AnchorBlock.Width * 0.8 / sourceWidth;
            _scaleYFromKeyFrame.Value = AnchorBlock.Height * 0.8 / sourceHeight;
            _cornerRadiusXFrame.Value = Math.Max(sourceWidth, sourceHeight) / 2;
            _cornerRadiusYFrame.Value = Math.Max(sourceWidth, sourceHeight) / 2;
        }
    }
}
