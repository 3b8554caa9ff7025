/*
 * Hosts the drawing board and connects it to the view model. In the designer it shows only a
 * placeholder. At run time, setting the DataContext hands the XAML Board to the view model's proxy
 * and installs an undo/redo provider with two operation interceptors. A mobile provider wraps that
 * provider and is started then, and Dispose stops it. Pressing a mouse button or stylus on the
 * board moves keyboard focus to it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;

namespace Sytazo.Norvavan.PhotoShows;

public partial class PhotoShowsBoard : UserControl, IDisposable
{
    /// <summary>
    /// Stays null until a non-null DataContext arrives.
    /// </summary>
    private PhotoShowsBoardProxy _boardProxy = null!;
    /// <summary>
    /// Stays null in design mode or if no DataContext was ever set, which is why Dispose uses a
    /// null-conditional call.
    /// </summary>
    private MobileUndoRedoProvider _mobileUndoRedoProvider = null!;

    public PhotoShowsBoard()
    {
        // Returning before InitializeComponent means the XAML Board is never created and no
        // DataContext handler is attached.
        if (DesignerProperties.GetIsInDesignMode(this))
        {
            Content = CreateDesignerView();
            return;
        }

        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // DataContext must be an IPhotoShowsViewModel whose Board is a PhotoShowsBoardProxy; a
        // null value is ignored and any other value throws here. A later DataContext change runs
        // this again and builds a second provider.
        if (e.NewValue is null)
        {
            return;
        }

        _boardProxy = (PhotoShowsBoardProxy)((IPhotoShowsViewModel)e.NewValue).Board;
        // The proxy gets the Board instance created from XAML, so the view model acts on the board
        // that is shown.
        _boardProxy.Board = Board;

        InitializeBoard(Board);
    }

    private void InitializeBoard(Board board)
    {
        // 初始化 UndoRedoProvider
        var undoRedoProvider = new PhotoShowsUndoRedoProvider(board, new IPhotoShowsOperationInterceptor[]
        {
            new InkOperationSender(),
            new ClearInksOperationSender()
        });
        // The board and the mobile wrapper share this same provider instance.
        board.UndoRedoProvider = undoRedoProvider;

        _mobileUndoRedoProvider = new MobileUndoRedoProvider(undoRedoProvider);
        // Each Start here is matched only by the Stop in Dispose.
        _mobileUndoRedoProvider.Start();

        // 在 PreviewMouseDown 和 PreviewStylusDown 事件中主动聚焦到 Board。
        board.PreviewMouseDown += Board_PreviewMouseDown;
        board.PreviewStylusDown += Board_PreviewStylusDown;
    }

    /// <summary>
    /// A preview event tunnels from the root down, so this runs before elements inside the board
    /// handle the press.
    /// </summary>
    private void Board_PreviewStylusDown(object sender, StylusDownEventArgs e)
    {
        ((Board)sender).Focus();
    }

    private void Board_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        ((Board)sender).Focus();
    }

    private UIElement CreateDesignerView()
    {
        // A fixed dark panel with a centred label, built in code so the designer needs neither
        // XAML nor a view model.
        return new Border
        {
            Background = BrushCreator.GetOrCreate("#222329"),
            Child = new TextBlock
            {
                Text = "Board",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 24,
                Foreground = Brushes.White
            }
        };
    }

    public void Dispose()
    {
        _mobileUndoRedoProvider?.Stop();
    }
}
