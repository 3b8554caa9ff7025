/*
 * Hosts a transparent, topmost, full-screen drawing board over the desktop. Select mode makes the
 * window click-through so that input reaches the windows below. Pen and eraser modes take input on
 * the board, using modes from the injected provider. GoToSlide creates board slides on demand, and
 * closing the window disposes the provider.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Shell;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.DesktopMode;

public class DesktopBoardWindow : PerformanceDesktopTransparentWindow
{
    private readonly IDesktopBoardModesProvider _desktopBoardModesProvider;

    /// <summary>
    ///  有些情况下还是需要使用批注功能
    /// </summary>
    public DesktopBoardWindow() : this(new DefaultDesktopBoardModesProvider())
    {
    }

    public bool IsClosing { get; private set; }

    public Board InkBoard { get; set; }

    public Mode _desktopMode = new DesktopMode();

    public DesktopBoardWindow(IDesktopBoardModesProvider desktopBoardModesProvider)
    {
        Loaded += DesktopBoardWindow_Loaded;

        Board board = new()
        {
            Background = Brushes.Transparent
        };
        board.Slides[0].BackgroundInfo = new MediaBrushInfo(Brushes.Transparent);
        // InkBoard must be set before SetInkColor below, which writes through it.
        InkBoard = board;
        Content = board;
        IPaintInitializer processor = new Initializer();
        processor.Initialize(board);
        SetInkColor(Color.FromRgb(242, 24, 24));

        _desktopBoardModesProvider = desktopBoardModesProvider;
        Topmost = true;
        ShowInTaskbar = false;
        // Creates the native window handle now, before the window is shown.
        _ = new WindowInteropHelper(this).EnsureHandle();
        Closing += DesktopBoardWindow_Closing;
    }

    public void GotoSelect()
    {
        SetTransparentHitThrough();
        InkBoard.Mode = _desktopMode;
    }

    public void GotoInk()
    {
        InkBoard.Mode = _desktopBoardModesProvider.PenMode;
        SetTransparentNotHitThrough();
    }

    public void GotoEraser()
    {
        InkBoard.Mode = _desktopBoardModesProvider.EraserMode;
        SetTransparentNotHitThrough();
    }

    public void CleanInk()
    {
        InkBoard.CurrentSlide.RemoveAll<Ink>();
    }

    public void Undo()
    {
        InkBoard.UndoRedoProvider.Undo();
    }

    public void Redo()
    {
        InkBoard.UndoRedoProvider.Redo();
    }

    public void SetInkColor(string color)
    {
        // ConvertFromString accepts forms such as "#FF0000" or "Red"; text it cannot parse throws.
        SetInkColor((Color)ColorConverter.ConvertFromString(color));
    }

    public void SetInkColor(Color color)
    {
        InkBoard.GetSettings<InkBoardSettings>().InkColor = color;
    }

    public void SetInkThickness(double thickness)
    {
        InkBoard.GetSettings<InkBoardSettings>().InkThickness = thickness;
    }

    public void GoToSlide(int index)
    {
        int cnt = InkBoard.Slides.Count;
        if (cnt <= index)
        {
            // Pads with transparent slides up to the index. With 3 slides and index 5, 3 slides
            // are inserted, giving 6, and GoTo(5) lands on the last one.
            InkBoard.Insert(Enumerable.Repeat(0, index - cnt + 1).Select(x => new Slide { BackgroundInfo = new MediaBrushInfo(Brushes.Transparent) }).ToList());
        }

        InkBoard.GoTo(index);
    }

    public void ClearSlides()
    {
        InkBoard.Clear(new Slide() { BackgroundInfo = new MediaBrushInfo(Brushes.Transparent) });
    }

    private void DesktopBoardWindow_Closing(object sender, CancelEventArgs e)
    {
        IsClosing = true;
        // The provider is disposed on every close, including a provider that a caller passed in.
        _desktopBoardModesProvider.Dispose();
    }

    private void DesktopBoardWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // Reset on each load, because Closing sets it.
        IsClosing = false;
        UpdateWindowPosition();
    }
    public virtual void UpdateWindowPosition(Point? point = null, Size? size = null)
    {
        // The new position and size are applied between ending and restarting full screen; when
        // neither is given, full screen is simply restarted.
        FullScreenHelper.EndFullScreen(this);
        if (point != null)
        {
            Left = point.Value.X;
            Top = point.Value.Y;
        }
        if (size != null)
        {
            Width = size.Value.Width;
            Height = size.Value.Height;
        }
        FullScreenHelper.StartFullScreen(this);
    }
}
