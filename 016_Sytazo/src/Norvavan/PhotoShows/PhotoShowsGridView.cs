/*
 * Lays out views for the board's current slide in a uniform grid. On the overview slide (index 0)
 * it shows one view per photo id from the view model, in a near-square grid. On any other slide it
 * shows a single view for that slide. Views come from an instance pool, and subclasses fill them
 * through the two OnApplying hooks. The layout is rebuilt on Loaded and on each
 * CurrentSlideChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Norvavan.PhotoShows;

internal abstract class PhotoShowsGridView<TView> : UniformGrid where TView : FrameworkElement, new()
{
    public static readonly DependencyProperty BoardProperty = DependencyProperty.Register(
        nameof(Board),
        typeof(Board),
        typeof(PhotoShowsGridView<TView>),
        new PropertyMetadata(null, static (d, e) => ((PhotoShowsGridView<TView>)d).OnBoardChanged((Board)e.OldValue, (Board)e.NewValue)));

    private readonly InstancePool<TView> _viewPool;

    public PhotoShowsGridView()
    {
        // The pool is given a test that a view has no visual parent. Because Children.Clear runs
        // before each Get, views removed from the grid pass it.
        _viewPool = new InstancePool<TView>(static view => VisualTreeHelper.GetParent(view) is null);
        Loaded += OnLoaded;
    }

    public Board Board
    {
        get => (Board)GetValue(BoardProperty);
        set => SetValue(BoardProperty, value);
    }

    /// <summary>
    /// The cast throws if DataContext is not an IPhotoShowsViewModel.
    /// </summary>
    private IPhotoShowsViewModel ViewModel => (IPhotoShowsViewModel)DataContext;

    private int PhotoCount => ViewModel.PhotoIds.Count;

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Board may be set before the control loads, when no slide change will follow, so the
        // first layout is built here.
        if (Board is { } board)
        {
            ApplyViewsForSlide(board, board.CurrentSlide);
        }
    }

    private void OnBoardChanged(Board oldBoard, Board newBoard)
    {
        if (oldBoard != null)
        {
            oldBoard.CurrentSlideChanged -= Board_CurrentSlideChanged;
        }

        if (newBoard != null)
        {
            newBoard.CurrentSlideChanged += Board_CurrentSlideChanged;
        }
    }

    private void Board_CurrentSlideChanged(object sender, RoutedPropertyChangedEventArgs<Slide> e)
    {
        var board = (Board)sender;
        var newSlide = e.NewValue;
        ApplyViewsForSlide(board, newSlide);
    }

    private void ApplyViewsForSlide(Board board, Slide slide)
    {
        int slideIndex = board.GetSlideIndex(slide);
        // Any index other than 0 counts as a single-photo slide.
        if (slideIndex == 0)
        {
            ApplyMultiPhotoViews();
        }
        else
        {
            ApplySinglePhotoView(slide);
        }
    }

    private void ApplyMultiPhotoViews()
    {
        int photoCount = PhotoCount;
        // This makes a near-square grid. For example, 5 photos give ceil(sqrt 5) = 3 columns and
        // ceil(5 / 3) = 2 rows. With 0 photos, both counts are 0.
        double columnCount = Math.Ceiling(Math.Sqrt(photoCount));
        double rowCount = columnCount == 0 ? 0 : Math.Ceiling(photoCount / columnCount);
        Rows = (int)rowCount;
        Columns = (int)columnCount;
        // Clearing first removes the old views from the grid before new ones are taken from the
        // pool.
        Children.Clear();
        for (int i = 0; i < photoCount; i++)
        {
            string photoId = ViewModel.PhotoIds[i];
            var view = _viewPool.Get<TView>();
            ApplyGridElement(view, photoId);
            Children.Add(view);
        }
    }

    private void ApplySinglePhotoView(Slide slide)
    {
        Rows = 1;
        Columns = 1;
        Children.Clear();

        // The slide's Id is passed as the photo id.
        string? singlePhotoId = slide.Id;
        var view = _viewPool.Get<TView>();
        ApplySingleElement(view, singlePhotoId);
        Children.Add(view);
    }

    public void ApplyGridElement(TView view, string id)
    {
        // A null id skips the hook, but the caller still adds the empty view.
        if (id is not null)
        {
            OnApplyingGridElement(view, id);
        }
    }

    public void ApplySingleElement(TView view, string id)
    {
        if (id is not null)
        {
            OnApplyingSingleElement(view, id);
        }
    }

    /// <summary>
    /// Default does nothing. Subclasses override this to bind a grid view to a photo.
    /// </summary>
    protected virtual void OnApplyingGridElement(TView view, string id)
    {

    }

    protected virtual void OnApplyingSingleElement(TView view, string id)
    {

    }
}
