/*
 * Shows a full-screen magnifier over a still image of the owner's current screen. The same image
 * fills the background and, through a Viewbox, the magnifier rectangle, which shows the region
 * around the rectangle's centre enlarged by _enlargementFactor. RootGrid holds the frame and its
 * button bar and sits on RootCanvas. Mouse drags move it, corner thumbs resize the frame about its
 * centre, and touch pinches or the mouse wheel change the factor between 1 and 3. Every move or
 * zoom ends in UpdateMagnifierImageViewBox, and LayoutUpdated is subscribed only while a drag or
 * manipulation runs.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.Windows.Input;
using Sytazo.Windows.Media;
using Taldevan.DocumentPerception.Utils;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    /// <summary>
    /// MagnifierWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MagnifierWindow : Window
    {
        /// <summary>
        /// Screen lookups are made relative to this window, and it is also set as the magnifier's
        /// Owner.
        /// </summary>
        private readonly Window _owner;

        /// <summary>
        /// Mouse position and RootGrid canvas position captured at a press. Moves compute offsets
        /// from these rather than from the previous event, so rounding does not accumulate;
        /// rectangle dragging and frame resizing both use them.
        /// </summary>
        private Point _mouseStartPoint;
        private Point _rectangleStartPoint;
        /// <summary>
        /// Frame size captured when a corner press starts; every resize move is computed from it.
        /// </summary>
        private double _magnifierBorderWidth;
        private double _magnifierBorderHeight;

        /// <summary>
        /// The "Moved" and "Scaled" flags only decide whether an event is reported when an
        /// interaction ends; the "ButtonDown" flags gate the mouse-move handlers.
        /// </summary>
        private bool _isMagnifierMoved;
        private bool _isMagnifierBorderScaled;
        private bool _isMagnifierRectangleScaled;
        private bool _isMagnifierBorderMouseLeftButtonDown;
        private bool _isMagnifierRectangleMouseLeftButtonDown;

        /// <summary>
        /// Zoom ratio of the magnified content; Enlarge keeps it within the min and max values
        /// below.
        /// </summary>
        private double _enlargementFactor = 2d;
        private double _minEnlargementFactor = 1d;
        private double _maxEnlargementFactor = 3d;

        /// <summary>
        /// Negative vertical margin for the button bar and the inset it keeps from the window's
        /// side edges; Magnifier_Loaded changes them to -100 and 20 on screens wider than 3000.
        /// </summary>
        private int _buttonBorderVerticalAlignmentMargin = -68;
        private int _buttonBorderHorizontalAlignmentMargin = 14;

        /// <summary>
        /// CloseButton is subscribed after InitializeComponent, which creates the named elements
        /// the handlers use.
        /// </summary>
        public MagnifierWindow(Window owner)
        {
            _owner = owner;
            InitializeComponent();
            DataContext = this;
            Loaded += Magnifier_Loaded;

            // Any move or resize of the window fits it back onto the owner's current screen and
            // resets the frame size through AdjustMagnifierBorder.
            SizeChanged += (s, e) =>
            {
                SetWindowRect();
            };
            LocationChanged += (s, e) =>
            {
                SetWindowRect();
            };
            //ESC退出放大镜
            PreviewKeyDown += Magnifier_PreviewKeyDown;
            // Drops both references to the snapshot image when the window unloads.
            Unloaded += (s, e) =>
            {
                RootCanvasBackgroundImage.ImageSource = null;
                MagnifierImage.ImageSource = null;
            };

            CloseButton.Click += (s, e) =>
            {
                this.Close();
            };

            Closed += Magnifier_Closed;

            Owner = _owner;
        }

        /// <summary>
        /// Runs however the window closes, whether by Escape, the close button or otherwise.
        /// </summary>
        private void Magnifier_Closed(object sender, EventArgs e)
        {
            PptReporter.ReportEvent("PPT_Magnifier_Exit");
        }

        /// <summary>
        /// The snapshot is taken and the window fitted to the screen before RootGrid is centred,
        /// because the centring subtracts the window's Left and Top. Example: a 1920x1080 screen at
        /// (0,0) with a 300x300 rectangle puts RootGrid at (810, 390).
        /// </summary>
        private void Magnifier_Loaded(object sender, RoutedEventArgs e)
        {
            SetMagnifierShapeToRectangle();
            var currentScreenRect = ScreenExtension.GetCurrentScreenRect(_owner, false, false);

            InitializeMagnifierWindow();
            // Canvas coordinates are relative to the window, so the screen origin is converted by
            // subtracting Left and Top.
            Canvas.SetLeft(RootGrid, currentScreenRect.Left - Left +
                                     (currentScreenRect.Width - MagnifierRectangle.ActualWidth) / 2);
            Canvas.SetTop(RootGrid, currentScreenRect.Top - Top +
                                    (currentScreenRect.Height - MagnifierRectangle.ActualHeight) / 2);
            UpdateMagnifierImageViewBox();
            // Only the margins used by later Adjust calls change here; the bar itself is not moved
            // now.
            if (currentScreenRect.Width > 3000)
            {
                _buttonBorderVerticalAlignmentMargin = -100;
                _buttonBorderHorizontalAlignmentMargin = 20;
            }
        }
        /// <summary>
        /// Background and magnifier share one snapshot image, so the enlarged view shows exactly
        /// the captured background pixels.
        /// </summary>
        private void InitializeMagnifierWindow()
        {
            var currentScreenRect = ScreenExtension.GetCurrentScreenRect(_owner, true, false);
            RootCanvasBackgroundImage.ImageSource = Snapshot.Take(currentScreenRect);
            MagnifierImage.ImageSource = RootCanvasBackgroundImage.ImageSource;
            //获取当前屏幕（处理多显示器）
            SetWindowRect();
        }

        private void SetWindowRect()
        {
            //判断窗口是否显示以便正确获取当前屏幕
            if (!IsVisible)
            {
                return;
            }
            var currentScreenRect = ScreenExtension.GetCurrentScreenRect(_owner, false, false);

            //调整窗口位置和大小
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = currentScreenRect.Left;
            Top = currentScreenRect.Top;
            // The frame is re-sized from the new Height, so a size picked by dragging a corner is
            // replaced whenever this runs.
            Width = currentScreenRect.Width;
            Height = currentScreenRect.Height;
            //调整放大框大小
            AdjustMagnifierBorder();
        }

        private void SetMagnifierShapeToRectangle()
        {
            MagnifierRectangle.RadiusX = 0;
            MagnifierRectangle.RadiusY = 0;
        }

        #region 快捷键事件处理

        private void Magnifier_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking the key handled in the preview stage keeps Escape from continuing to the
                // focused element.
                e.Handled = true;
                this.Close();
            }
        }

        #endregion

        private void ChangeBackgroundImageCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            SwitchLight();
        }

        #region 鼠标事件处理

        /// <summary>
        /// Starts a drag. The device is captured so moves outside the rectangle still arrive, and
        /// LayoutUpdated keeps the viewbox in step until the button is released.
        /// </summary>
        private void MagnifierRectangle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            DeviceInput.CaptureDevice(MagnifierRectangle);

            _mouseStartPoint = e.GetPosition(this);
            _rectangleStartPoint.X = Canvas.GetLeft(RootGrid);
            _rectangleStartPoint.Y = Canvas.GetTop(RootGrid);
            _isMagnifierRectangleMouseLeftButtonDown = true;

            LayoutUpdated += Magnifier_LayoutUpdated;
        }

        private void MagnifierRectangle_OnMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (!_isMagnifierRectangleMouseLeftButtonDown)
            {
                return;
            }

            var ScreenEndPoint = e.GetPosition(this);
            // Offset from the press point. Example: pressed at (500,400), now at (530,390), with
            // RootGrid starting at (760,340), the target becomes (790,330) before clamping.
            var pointDelta = Point.Subtract(new Point(ScreenEndPoint.X, ScreenEndPoint.Y),
                new Point(_mouseStartPoint.X, _mouseStartPoint.Y));
            var left = _rectangleStartPoint.X + pointDelta.X;
            var top = _rectangleStartPoint.Y + pointDelta.Y;

            _isMagnifierMoved = true;
            UpdateMagnifierPosition(new Point(left, top));
        }

        /// <summary>
        /// Reports a move only if at least one move happened since the press, then undoes what the
        /// press set up.
        /// </summary>
        private void MagnifierRectangle_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (_isMagnifierMoved)
            {
                _isMagnifierMoved = false;
                PptReporter.ReportEvent("PPT_Magnifier_Move");
            }
            _isMagnifierRectangleMouseLeftButtonDown = false;
            LayoutUpdated -= Magnifier_LayoutUpdated;
            DeviceInput.ReleaseDeviceCapture(MagnifierRectangle);
        }
        
        /// <summary>
        /// Capture is taken only when the sender is a Border; the frame's current size and
        /// RootGrid's position become the base for the resize.
        /// </summary>
        private void MagnifierBorder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            var borderElement = sender as Border;
            if (sender is Border)
                DeviceInput.CaptureDevice(borderElement);

            _magnifierBorderWidth = MagnifierBorder.ActualWidth;
            _magnifierBorderHeight = MagnifierBorder.ActualHeight;

            _rectangleStartPoint.X = Canvas.GetLeft(RootGrid);
            _rectangleStartPoint.Y = Canvas.GetTop(RootGrid);
            _mouseStartPoint = e.GetPosition(this);
            _isMagnifierBorderMouseLeftButtonDown = true;

            LayoutUpdated += Magnifier_LayoutUpdated;
        }

        /// <summary>
        /// Resizes symmetrically: each corner changes the size by twice the pointer offset and
        /// shifts RootGrid by the offset in the matching direction, so the frame's centre stays
        /// fixed. Each axis is checked on its own, strictly inside Min and Max; an out-of-range
        /// axis keeps its last value rather than being clamped. Moves over any element other than
        /// the four named thumbs change nothing but still count as scaling.
        /// </summary>
        private void MagnifierBorder_OnMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (!_isMagnifierBorderMouseLeftButtonDown)
            {
                return;
            }
            //获取触发鼠标移动的当前border控件
            var element = e.OriginalSource as Border;
            if (element is null)
            {
                return;
            }
            //获取鼠标前后两个点的方向的编移量
            var ScreenEndPoint = e.GetPosition(this);
            var pointDelta = ScreenEndPoint - _mouseStartPoint;
            switch (element.Name)
            {
                //更新边框外的四个圆点信息
                case "LeftTopThumbBorder":
                    // Example: a 450 wide frame whose left-top thumb is dragged 20 left (dx = -20)
                    // becomes 490 wide, and RootGrid moves 20 left, so the frame grows 20 on each
                    // side.
                    if (_magnifierBorderWidth - pointDelta.X * 2 > MagnifierBorder.MinWidth &&
                        _magnifierBorderWidth - pointDelta.X * 2 < MagnifierBorder.MaxWidth)
                    {
                        MagnifierBorder.Width = _magnifierBorderWidth - pointDelta.X * 2;
                        Canvas.SetLeft(RootGrid, _rectangleStartPoint.X + pointDelta.X);
                    }
                    if (_magnifierBorderHeight - pointDelta.Y * 2 > MagnifierBorder.MinHeight &&
                        _magnifierBorderHeight - pointDelta.Y * 2 < MagnifierBorder.MaxHeight)
                    {
                        MagnifierBorder.Height = _magnifierBorderHeight - pointDelta.Y * 2;
                        Canvas.SetTop(RootGrid, _rectangleStartPoint.Y + pointDelta.Y);
                    }

                    break;
                case "RightTopThumbBorder":
                    // Right-side thumbs grow with positive dx, so RootGrid moves by -dx to keep
                    // the centre in place.
                    if (_magnifierBorderWidth + pointDelta.X * 2 > MagnifierBorder.MinWidth &&
                        _magnifierBorderWidth + pointDelta.X * 2 < MagnifierBorder.MaxWidth)
                    {
                        MagnifierBorder.Width = _magnifierBorderWidth + pointDelta.X * 2;
                        Canvas.SetLeft(RootGrid, _rectangleStartPoint.X - pointDelta.X);
                    }
                    if (_magnifierBorderHeight - pointDelta.Y * 2 > MagnifierBorder.MinHeight &&
                        _magnifierBorderHeight - pointDelta.Y * 2 < MagnifierBorder.MaxHeight)
                    {
                        MagnifierBorder.Height = _magnifierBorderHeight - pointDelta.Y * 2;
                        Canvas.SetTop(RootGrid, _rectangleStartPoint.Y + pointDelta.Y);
                    }

                    break;
                case "LeftBottomThumbBorder":
                    if (_magnifierBorderWidth - pointDelta.X * 2 > MagnifierBorder.MinWidth &&
                        _magnifierBorderWidth - pointDelta.X * 2 < MagnifierBorder.MaxWidth)
                    {
                        MagnifierBorder.Width = _magnifierBorderWidth - pointDelta.X * 2;
                        Canvas.SetLeft(RootGrid, _rectangleStartPoint.X + pointDelta.X);
                    }
                    if (_magnifierBorderHeight + pointDelta.Y * 2 > MagnifierBorder.MinHeight &&
                        _magnifierBorderHeight + pointDelta.Y * 2 < MagnifierBorder.MaxHeight)
                    {
                        MagnifierBorder.Height = _magnifierBorderHeight + pointDelta.Y * 2;
                        Canvas.SetTop(RootGrid, _rectangleStartPoint.Y - pointDelta.Y);
                    }
                    break;
                case "RightBottomThumbBorder":
                    if (_magnifierBorderWidth + pointDelta.X * 2 > MagnifierBorder.MinWidth &&
                        _magnifierBorderWidth + pointDelta.X * 2 < MagnifierBorder.MaxWidth)
                    {
                        MagnifierBorder.Width = _magnifierBorderWidth + pointDelta.X * 2;
                        Canvas.SetLeft(RootGrid, _rectangleStartPoint.X - pointDelta.X);
                    }
                    if (_magnifierBorderHeight + pointDelta.Y * 2 > MagnifierBorder.MinHeight &&
                        _magnifierBorderHeight + pointDelta.Y * 2 < MagnifierBorder.MaxHeight)
                    {
                        MagnifierBorder.Height = _magnifierBorderHeight + pointDelta.Y * 2;
                        Canvas.SetTop(RootGrid, _rectangleStartPoint.Y - pointDelta.Y);
                    }
                    break;
            }

            // Only the vertical bar placement is refreshed here; horizontal placement is updated
            // only when the magnifier is next moved.
            _isMagnifierBorderScaled = true;
            AdjustButtonVerticalPosition(Canvas.GetTop(RootGrid));
        }

        /// <summary>
        /// Mirrors the press, releasing capture only when the sender is a Border.
        /// </summary>
        private void MagnifierBorder_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (_isMagnifierBorderScaled)
            {
                _isMagnifierBorderScaled = false;
                PptReporter.ReportEvent("PPT_Magnifier_ScaleFrame");
            }
            _isMagnifierBorderMouseLeftButtonDown = false;
            LayoutUpdated -= Magnifier_LayoutUpdated;
            var borderElement = sender as Border;
            if (!(sender is Border))
                return;
            DeviceInput.ReleaseDeviceCapture(borderElement);
        }

        #endregion

        #region 触屏事件处理

        //放大镜多指操作属性修改
        private void MagnifierRectangle_OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = RootCanvas;//设置手势操作的容器控件
            e.Mode = ManipulationModes.Scale | ManipulationModes.Translate;//设置手势操作类型为平移，缩放
            // LayoutUpdated stays subscribed from the start of the touch manipulation until it
            // completes.
            LayoutUpdated += Magnifier_LayoutUpdated;
        }

        //操作矩形框算法
        private void MagnifierRectangle_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Only the X component of the pinch scale is used, and one factor drives both axes of
            // the viewbox.
            Enlarge(e.DeltaManipulation.Scale.X, e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
        }

        //结束触屏操作
        private void MagnifierRectangle_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Reports content scaling once per gesture, then stops the layout-driven viewbox
            // updates.
            if (_isMagnifierRectangleScaled)
            {
                _isMagnifierRectangleScaled = false;
                PptReporter.ReportEvent("PPT_Magnifier_ScaleContent");
            }
            LayoutUpdated -= Magnifier_LayoutUpdated;
        }

        #endregion

        /// <summary>
        /// Each wheel event zooms by 5% whatever the wheel distance; a Delta of 0 counts as zooming
        /// in.
        /// </summary>
        private void MagnifierRectangle_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double manipulationScaleX = 1.05;
            if (e.Delta < 0)
            {
                manipulationScaleX = 0.95;
            }

            Enlarge(manipulationScaleX, 0, 0);
        }

        /// <summary>
        /// 放大矩形框
        /// </summary>
        /// <param name="scaleX">矩形框放大比例</param>
        /// <param name="translationX">矩形框X方向像素偏移量</param>
        /// <param name="translationY">矩形框Y方向像素偏移量</param>
        private void Enlarge(double scaleX, double translationX, double translationY)
        {
            // The flag is set before the range check, so a rejected step still counts for the
            // report.
            _isMagnifierRectangleScaled = true;
            var enlargementFactor = _enlargementFactor * scaleX;
            // A step that would leave the range is dropped together with its translation rather
            // than clamped. Example: at 2.9, multiplying by 1.05 gives 3.045, so the factor stays
            // 2.9.
            if (enlargementFactor < _minEnlargementFactor || enlargementFactor > _maxEnlargementFactor)
            {
                return;
            }

            _enlargementFactor = enlargementFactor;
            UpdateMagnifierImageViewBox();

            // 如果产生了实际的缩放效果则跳过位置调整步骤，避免过多的绑定更新导致崩溃问题
            if (Math.Abs(scaleX - 1) > 0.0000001)
            {
                return;
            }

            // Reached only for deltas with no scaling. Touch translation is applied here after
            // clamping; wheel steps never get this far.
            var newLeft = Canvas.GetLeft(RootGrid) + translationX;
            var newTop = Canvas.GetTop(RootGrid) + translationY;
            AdjustMagnifierPosition(ref newLeft, ref newTop);
            Canvas.SetLeft(RootGrid, newLeft);
            Canvas.SetTop(RootGrid, newTop);
        }
        //改变放大框位置时触发
        private void Magnifier_LayoutUpdated(object? sender, EventArgs e)
        {
            // Recomputes the viewbox after each layout pass while an interaction runs, so new
            // ActualWidth and ActualHeight values are picked up.
            UpdateMagnifierImageViewBox();
        }

        /// <summary>
        /// 点击切换隐藏/显示放大镜外部背景图按钮，切换720度隐形/显示放大查看
        /// </summary>
        private void SwitchLight()
        {
            // Checked plays HiddenBackgroundImageStoryboard and unchecked plays
            // ShowBackgroundImageStoryboard. A missing resource, or one that is not a Storyboard,
            // plays nothing.
            if (ChangeBackgroundImageCheckBox.IsChecked is true)
            {
                PptReporter.ReportEvent("PPT_Magnifier_NonTransparentState");
                // 窗口放大灯
                (Resources["HiddenBackgroundImageStoryboard"] as Storyboard)?.Begin();
            }
            else
            {
                PptReporter.ReportEvent("PPT_Magnifier_TransparentState");
                // 窗口透明
                (Resources["ShowBackgroundImageStoryboard"] as Storyboard)?.Begin();
            }
        }

        /// <summary>
        /// 通过传入矩形移动的终点来更新目标矩形的位置信息
        /// </summary>
        /// <param name="newPosition"></param>
        private void UpdateMagnifierPosition(Point newPosition)
        {
            // Clamps the target so the frame's centre stays in the window, then applies the
            // position and refreshes the view.
            var left = newPosition.X;
            var top = newPosition.Y;
            AdjustMagnifierPosition(ref left, ref top);

            Canvas.SetLeft(RootGrid, left);
            Canvas.SetTop(RootGrid, top);
            UpdateMagnifierImageViewBox();
        }

        /// <summary>
        /// 更新目标矩形的位置和大小信息
        /// </summary>
        private void UpdateMagnifierImageViewBox()
        {
            // The source region is the central 1/_enlargementFactor of the rectangle's on-screen
            // area. Example: RootGrid left 100, border thickness 2, rectangle 400 wide, factor 2:
            // the width difference is 200, so left becomes 202 and right 402; on a 1920-wide
            // window the viewbox runs from about 0.105 to 0.209.
            var left = Canvas.GetLeft(RootGrid) + InnerMagnifierBorder.BorderThickness.Left;
            var top = Canvas.GetTop(RootGrid) + InnerMagnifierBorder.BorderThickness.Top;
            var wdthDifference = (MagnifierRectangle.ActualWidth ) - MagnifierRectangle.ActualWidth / _enlargementFactor;
            var heightDifference = MagnifierRectangle.ActualHeight  - MagnifierRectangle.ActualHeight / _enlargementFactor;
            left += (wdthDifference / 2);
            top += (heightDifference / 2);

            var right = left + MagnifierRectangle.ActualWidth / _enlargementFactor;
            var bottom = top + MagnifierRectangle.ActualHeight / _enlargementFactor;
            // The viewbox is expressed as fractions of the window's ActualWidth and ActualHeight.
            MagnifierImage.Viewbox = new Rect(new Point(left / ActualWidth, top / ActualHeight),
              new Point(right / ActualWidth, bottom / ActualHeight));
        }

        /// <summary>
        /// 调整放大镜的位置，让其在屏幕内
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        private void AdjustMagnifierPosition(ref double left, ref double top)
        {
            //这里需要处理放大镜的外边框的padding（由于左边是起点，所以只需要处理左边的外边框的padding）
            var magnifierPadding = MagnifierBorder.Margin.Left;
            // The bounds keep the frame's centre inside the window. Left may go down to -(frame
            // width / 2 + left margin): for a 450 frame with margin 10 that is -235, which places
            // the frame's left edge at -225. The left margin is used for both axes.
            if (left < -MagnifierBorder.ActualWidth / 2 - magnifierPadding)
            {
                left = -MagnifierBorder.ActualWidth / 2 - magnifierPadding;
            }

            if (top < -MagnifierBorder.ActualHeight / 2 - magnifierPadding)
            {
                top = -MagnifierBorder.ActualHeight / 2 - magnifierPadding;
            }

            if (left > ActualWidth - MagnifierBorder.ActualWidth / 2 - magnifierPadding)
            {
                left = ActualWidth - MagnifierBorder.ActualWidth / 2 - magnifierPadding;
            }

            if (top > ActualHeight - MagnifierBorder.ActualHeight / 2 - magnifierPadding)
            {
                top = ActualHeight - MagnifierBorder.ActualHeight / 2 - magnifierPadding;
            }

            // Button bar placement follows the clamped position, horizontal first, then vertical;
            // each call rewrites only its own pair of margins.
            AdjustButtonHorizontalPosition(left);
            AdjustButtonVerticalPosition(top);
        }

        /// <summary>
        /// 动态调整button垂直方向位置信息
        /// </summary>
        /// <param name="top"></param>
        private void AdjustButtonVerticalPosition(double top)
        {
            // The bar is bottom-aligned with a negative bottom margin, unless top exceeds the
            // window height minus the frame height minus twice the left margin. In that case it
            // switches to top alignment with a negative top margin.
            double magnifierPadding = MagnifierBorder.Margin.Left;
            var topMargin = 0d;
            var bottomMargin = _buttonBorderVerticalAlignmentMargin;
            var magnifierWindowStatus = VerticalAlignment.Bottom;
            var beforeMagnifierWindowStatus = ButtonBorder.VerticalAlignment;
            if (top < 0)
            {
                magnifierWindowStatus = VerticalAlignment.Bottom;
                bottomMargin = _buttonBorderVerticalAlignmentMargin;
            }

            if (top > ActualHeight - MagnifierBorder.ActualHeight - magnifierPadding * 2)
            {
                magnifierWindowStatus = VerticalAlignment.Top;
                topMargin = _buttonBorderVerticalAlignmentMargin;
            }

            ButtonBorder.Margin = new Thickness(ButtonBorder.Margin.Left, topMargin,
                    ButtonBorder.Margin.Right, bottomMargin);
            ButtonBorder.VerticalAlignment = magnifierWindowStatus;
            // The show animation runs only when the alignment actually flips, not on every move.
            if (magnifierWindowStatus != beforeMagnifierWindowStatus)
            {
                (Resources["ShowButtonStoryboard"] as Storyboard)?.Begin();
            }
        }

        /// <summary>
        /// 动态调整button水平方向位置信息
        /// </summary>
        /// <param name="left"></param>
        private void AdjustButtonHorizontalPosition(double left)
        {
            // Gives the bar a negative right or left margin once RootGrid comes within the inset
            // of a window edge; otherwise both margins return to 0. contentOffset is the gap
            // between the grid's edge and the scaled bar.
            var leftMargin = 0d;
            var rightMargin = 0d;
            // Example: with a grid 470 wide, a bar 300 wide at scale 1 and an inset of 14, the
            // offset is 85. Below left = -71, the right margin becomes (85 + left - 14) x 2, so
            // left = -100 gives -58. The right edge mirrors this using the window width.
            var contentOffset = (RootGrid.ActualWidth - ButtonBorder.ActualWidth * FunctionBarContentScaleTransform.ScaleX) / 2;
            if (left < -contentOffset + _buttonBorderHorizontalAlignmentMargin)
            {
                rightMargin = (contentOffset + left - _buttonBorderHorizontalAlignmentMargin) * 2;
            }
            else if (left > ActualWidth - (RootGrid.ActualWidth - contentOffset) - _buttonBorderHorizontalAlignmentMargin)
            {
                leftMargin = -(left + RootGrid.ActualWidth - ActualWidth - (contentOffset - _buttonBorderHorizontalAlignmentMargin)) * 2;
            }

            ButtonBorder.Margin = new Thickness(leftMargin, ButtonBorder.Margin.Top, rightMargin,
                ButtonBorder.Margin.Bottom);
        }

        /// <summary>
        /// 设置放大框的宽高以及最大宽高
        /// </summary>
        private void AdjustMagnifierBorder()
        {
            // Picks a square frame from the window height: above 1600 gives 900, above 900 up to
            // 1600 gives 450, and above 0 up to 900 gives 300. A zero, negative or NaN height
            // keeps 450.
            var rectangleWidth = 450;
            if (Height > 1600)
            {
                rectangleWidth = 900;
            }

            if (Height > 900 && Height <= 1600)
            {
                rectangleWidth = 450;
            }

            if (Height > 0 && Height <= 900)
            {
                rectangleWidth = 300;
            }

            MagnifierBorder.Width = rectangleWidth;
            MagnifierBorder.Height = rectangleWidth;
            // The maximum size is the window size, which bounds corner resizes.
            MagnifierBorder.MaxWidth = Width;
            MagnifierBorder.MaxHeight = Height;
        }
    }
}
