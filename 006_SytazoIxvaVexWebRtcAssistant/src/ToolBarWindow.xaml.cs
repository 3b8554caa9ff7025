/*
 * Code-behind for a small toolbar that shows and hides a mirror window, switches its full screen,
 * and closes itself when that window closes. While minimized, the toolbar can be dragged through a
 * window-message hook installed once the native handle exists. A press records the cursor and
 * window placement. Each move places the window at that placement plus the cursor's total travel,
 * clamped to the monitor's work area, and the release ends the drag. The horizontal slack past the
 * edges comes from the minimize button's position after first layout.
 */
using Sytazo.IxvaVex.WebRtcAssistant.UI;
using Sytazo.IxvaVex.WebRtcAssistant.Utils;
using Sytazo.Windows;
using Sytazo.Windows.Native.Win32;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Point = Sytazo.Windows.Native.Win32.Point;
using Rectangle = Sytazo.Windows.Native.Win32.Rectangle;

namespace Sytazo.IxvaVex.WebRtcAssistant;

/// <summary>
/// ToolBarWindow.xaml 的交互逻辑
/// </summary>
public partial class ToolBarWindow : Window
{
    private readonly MirrorWindow _mirrorWindow;

    /// <summary>
    /// Native handle; zero until SourceInitialized runs.
    /// </summary>
    private nint _handle;
    /// <summary>
    /// Device pixels the toolbar may extend past the left or right work-area edge while dragging;
    /// zero until OnLoaded runs.
    /// </summary>
    private int _horizontalOffset;
    /// <summary>
    /// True between a left press and its release while minimized; _hasMove records whether the
    /// cursor passed the 3-pixel threshold, which decides whether the release is swallowed.
    /// </summary>
    private bool _isDragging;
    private bool _hasMove;
    private Point _downMousePoint;

    /// <summary>
    /// GetWindowPlacement needs the size field set to the struct size; this placement is the fixed
    /// origin that every drag move offsets from.
    /// </summary>
    private WindowPlacement _downWindowPlacement = new WindowPlacement()
                                                       {
                                                           Size = (uint) Marshal.SizeOf(typeof(WindowPlacement)),
                                                       };

    public bool IsMinimize
    {
        get => (bool) GetValue(IsMinimizeProperty);
        set => SetValue(IsMinimizeProperty, value);
    }

    public static readonly DependencyProperty IsMinimizeProperty =
        DependencyProperty.Register("IsMinimize", typeof(bool), typeof(ToolBarWindow), new PropertyMetadata(false));

    public bool IsFullScreen
    {
        get => (bool) GetValue(IsFullScreenProperty);
        set => SetValue(IsFullScreenProperty, value);
    }

    /// <summary>
    /// Starts true; the full-screen buttons update it only after changing the mirror window's
    /// state.
    /// </summary>
    public static readonly DependencyProperty IsFullScreenProperty =
        DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(ToolBarWindow), new PropertyMetadata(true));

    public ToolBarWindow(MirrorWindow mirrorWindow)
    {
        InitializeComponent();
        Width = 192;
        Height = 48;
        Loaded += OnLoaded;

        SourceInitialized += ToolBarWindow_SourceInitialized;
        _mirrorWindow = mirrorWindow;
        _mirrorWindow.Closed += MirrorWindow_Closed;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        // 这里的 MinimizeButton 需要布局完成之后才会有一个合理的坐标值。
        var point = MinimizeButton.TranslatePoint(new System.Windows.Point(0, 0), this);
        var factor = this.GetMonitorDpi();
        // Converts the button's x offset from DIPs to device pixels to match cursor and window
        // coordinates, e.g. 64 DIPs at factor 1.5 gives 96.
        _horizontalOffset = (int) (point.X * factor.FactorX);
    }

    private void ToolBarWindow_SourceInitialized(object sender, EventArgs e)
    {
        SourceInitialized -= ToolBarWindow_SourceInitialized;
        _handle = new WindowInteropHelper(this).Handle;
        HwndSource.FromHwnd(_handle)!.AddHook(DragHook);
    }

    private nint DragHook(nint hwnd,
                          int msg,
                          nint wparam,
                          nint lparam,
                          ref bool handled)
    {
        if (!IsMinimize)
        {
            // 只有最小化之后才允许拖动。
            return 0;
        }

        if (msg == 0x201)
        {
            // 按下鼠标左键。
            if (User32.GetCursorPos(out _downMousePoint)
             && User32.GetWindowPlacement(new WindowInteropHelper(this).Handle, ref _downWindowPlacement))
            {
                // A drag starts only if both the cursor and the placement were read.
                _isDragging = true;
                _hasMove = false;
            }
        }
        else if (msg == 0x200)
        {
            // 鼠标移动。
            if (_isDragging)
            {
                if (User32.GetCursorPos(out var point))
                {
                    // Movement beyond 3 pixels on either axis counts as a drag, e.g. from
                    // (100,100) to (104,101); smaller jitter leaves a click intact.
                    if (Math.Abs(point.X - _downMousePoint.X) > 3
                        || Math.Abs(point.Y - _downMousePoint.Y) > 3)
                    {
                        _hasMove = true;
                        // 临时捕获鼠标，防止拖动到 UI 外面时拖动失效。
                        MaximizeButton.CaptureMouse();
                    }
                }

                var rect = MonitorUtils.GetMonitorWorkRect(hwnd);
                if (User32.GetCursorPos(out var mousePoint) && rect is { })
                {
                    // Offsets a copy of the press-time placement by the total cursor delta, so
                    // each move is absolute and errors don't build up across moves.
                    var placement = _downWindowPlacement;
                    placement.NormalPosition.Left += mousePoint.X - _downMousePoint.X;
                    placement.NormalPosition.Right += mousePoint.X - _downMousePoint.X;
                    placement.NormalPosition.Top += mousePoint.Y - _downMousePoint.Y;
                    placement.NormalPosition.Bottom += mousePoint.Y - _downMousePoint.Y;
                    // The window may overhang each side by _horizontalOffset and keeps its width,
                    // e.g. work-area left 0, offset 96 and width 192 give Left -96 and Right 96.
                    if (placement.NormalPosition.Left < rect.Value.Left - _horizontalOffset)
                    {
                        placement.NormalPosition.Left = rect.Value.Left - _horizontalOffset;
                        placement.NormalPosition.Right =
                            placement.NormalPosition.Left
                          + (_downWindowPlacement.NormalPosition.Right - _downWindowPlacement.NormalPosition.Left);
                    }
                    else if (placement.NormalPosition.Right > rect.Value.Right + _horizontalOffset)
                    {
                        placement.NormalPosition.Right = rect.Value.Right + _horizontalOffset;
                        placement.NormalPosition.Left =
                            placement.NormalPosition.Right
                          - (_downWindowPlacement.NormalPosition.Right - _downWindowPlacement.NormalPosition.Left);
                    }

                    // Vertically the window stays fully inside the work area, with its height
                    // kept.
                    if (placement.NormalPosition.Top < rect.Value.Top)
                    {
                        placement.NormalPosition.Top = rect.Value.Top;
                        placement.NormalPosition.Bottom =
                            placement.NormalPosition.Top
                          + (_downWindowPlacement.NormalPosition.Bottom - _downWindowPlacement.NormalPosition.Top);
                    }
                    else if (placement.NormalPosition.Bottom > rect.Value.Bottom)
                    {
                        placement.NormalPosition.Bottom = rect.Value.Bottom;
                        placement.NormalPosition.Top =
                            placement.NormalPosition.Bottom
                          - (_downWindowPlacement.NormalPosition.Bottom - _downWindowPlacement.NormalPosition.Top);
                    }

                    User32.SetWindowPlacement(hwnd, ref placement);
                }
            }
        }
        else if (msg == 0x202)
        {
            // Left-button release ends any drag; after real movement it is marked handled so WPF
            // skips it and the press doesn't become a button click, and the mouse capture is
            // released.
            _isDragging = false;
            if (_hasMove)
            {
                _hasMove = false;
                handled = true;
                MaximizeButton.ReleaseMouseCapture();
                return 0;
            }
        }

        handled = false;
        return 0;
    }

    private void MirrorWindow_Closed(object sender, EventArgs e)
    {
        this.Close();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        // This doesn't close the toolbar itself.
        _mirrorWindow.HideAllWindows();
        MirrorManager.NotifyEndMirror();
    }

    private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
    {
        IsMinimize = true;
        _mirrorWindow.Hide();
        // If the toolbar's bottom lies below the work area, it moves up by the overflow, e.g. a
        // bottom of 1100 against a work-area bottom of 1040 raises it 60 pixels, keeping its size
        // and z-order.
        var rect = MonitorUtils.GetMonitorWorkRect(_handle);
        if (rect is { } && User32.GetWindowRect(_handle, out var windowRect))
        {
            if (windowRect.Bottom > rect.Value.Bottom)
            {
                User32.SetWindowPos(_handle, 0,
                                    windowRect.Left, windowRect.Top - (windowRect.Bottom - rect.Value.Bottom),
                                    0, 0,
                                    SetWindowPosFlags.NoZOrder | SetWindowPosFlags.NoSize);
            }
        }
    }

    private void MaximizeButton_OnClick(object sender, RoutedEventArgs e)
    {
        IsMinimize = false;
        _mirrorWindow.Show();
        _mirrorWindow.UpdateWindowsPosition();
    }

    private void FullScreenButton_Click(object sender, RoutedEventArgs e)
    {
        // Guarded by the mirror window's own state, so IsFullScreen changes only when a switch
        // happens; ExitFullScreenButton_Click works the same way in reverse.
        if (!_mirrorWindow.IsFullScreen)
        {
            _mirrorWindow.SetFullScreen();
            IsFullScreen = true;
        }
    }

    private void ExitFullScreenButton_Click(object sender, RoutedEventArgs e)
    {
        if (_mirrorWindow.IsFullScreen)
        {
            _mirrorWindow.SetNoFullScreen();
            IsFullScreen = false;
        }
    }
}
