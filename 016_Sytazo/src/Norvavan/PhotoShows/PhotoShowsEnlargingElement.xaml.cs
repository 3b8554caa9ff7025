/*
 * Animates the change between the overview slide and a single photo's slide. Slide index 0 is the
 * overview, whose PhotoShowElements each point at a photo slide through TargetSlide. The Board
 * property subscribes to CurrentSlideChanged. A change from index 0 to a photo slide, or back,
 * sets the From and To values of the eight children of one shared storyboard and starts it. The
 * storyboard's Completed handler clears the two ghost brushes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;

namespace Sytazo.Norvavan.PhotoShows;

public partial class PhotoShowsEnlargingElement : UserControl
{
    /// <summary>
    /// The change callback moves the CurrentSlideChanged subscription from the old board to the new
    /// one.
    /// </summary>
    public static readonly DependencyProperty BoardProperty = DependencyProperty.Register(
        nameof(Board), typeof(Board), typeof(PhotoShowsEnlargingElement), new PropertyMetadata(null,
            static (d, e) => ((PhotoShowsEnlargingElement)d).OnBoardChanged((Board)e.OldValue, (Board)e.NewValue)));

    public PhotoShowsEnlargingElement()
    {
        InitializeComponent();

        // FindResource throws if the key is missing. Both animate methods assume the storyboard
        // has eight children, in order, with the animation types they cast to.
        EnlargePhotoStoryboard = (Storyboard)FindResource("Storyboard.PhotoShows.EnlargePhoto");
    }

    public Board Board
    {
        get => (Board)GetValue(BoardProperty);
        set => SetValue(BoardProperty, value);
    }

    private Storyboard EnlargePhotoStoryboard { get; }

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
        // Only moves into or out of index 0 animate. A move between two photo slides, such as
        // index 2 to 3, does nothing.
        int oldSlideIndex = Board.GetSlideIndex(e.OldValue);
        int newSlideIndex = Board.GetSlideIndex(e.NewValue);
        if (oldSlideIndex == 0 && newSlideIndex > 0)
        {
            AnimateFromMultiPhotoToSinglePhoto(e.NewValue, e.NewValue.Id);
        }
        else if (oldSlideIndex > 0 && newSlideIndex == 0)
        {
            AnimateFromSinglePhotoToMultiPhoto(e.OldValue, e.OldValue.Id);
        }
    }

    /// <summary>
    /// Enlarges: the ghost grows from the photo's rectangle on the overview to the full slide. For
    /// a 200x150 photo at (100,50) on a 1920x1080 slide, X goes 100→0, Y 50→0, width 200→1920 and
    /// height 150→1080.
    /// </summary>
    private void AnimateFromMultiPhotoToSinglePhoto(Slide slide, string photoId)
    {
        var multiPhotoSlide = Board.Slides[0];
        // The photo is matched by comparing its target slide's Id with the new slide's Id,
        // ordinally. The first match wins.
        var photo = multiPhotoSlide.Elements.OfType<PhotoShowElement>().FirstOrDefault(x => string.Equals(x.TargetSlide?.Id, photoId, StringComparison.Ordinal));
        // With no matching photo or no stored viewbox, nothing is animated and the brushes are
        // left untouched.
        if (photo?.TargetSlideViewbox is not { } targetSlideViewbox) return;

        MultiPhotoGhostBrush.Visual = multiPhotoSlide;
        SinglePhotoGhostBrush.Visual = slide;
        // Absolute units make the animated viewbox rectangles use the slide's own coordinates, as
        // the Rect values below do.
        SinglePhotoGhostBrush.ViewboxUnits = BrushMappingMode.Absolute;
        // The ghost is placed on the photo's rectangle before Begin, so the first frame matches
        // the overview.
        SinglePhotoMastOfMultiPhotoGhostTranslateTransform.X = photo.Location.X;
        SinglePhotoMastOfMultiPhotoGhostTranslateTransform.Y = photo.Location.Y;
        SinglePhotoMastOfMultiPhotoGhost.Width = photo.Width;
        SinglePhotoMastOfMultiPhotoGhost.Height = photo.Height;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[0]).From = photo.Location.X;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[1]).From = photo.Location.Y;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[2]).From = photo.Width;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[3]).From = photo.Height;
        ((RectAnimation)EnlargePhotoStoryboard.Children[4]).From = targetSlideViewbox;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[5]).From = 1;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[6]).From = 1;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[7]).From = 1;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[0]).To = 0;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[1]).To = 0;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[2]).To = slide.Width;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[3]).To = slide.Height;
        ((RectAnimation)EnlargePhotoStoryboard.Children[4]).To = new Rect(0, 0, slide.Width, slide.Height);
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[5]).To = 0;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[6]).To = null;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[7]).To = null;
        // With To set to null, children 6 and 7 animate from 1 back to the property's base value.
        EnlargePhotoStoryboard.Begin();
    }

    /// <summary>
    /// Shrinks, the reverse of the enlarge. The slide passed in is the photo slide being left.
    /// </summary>
    private void AnimateFromSinglePhotoToMultiPhoto(Slide slide, string photoId)
    {
        var multiPhotoSlide = Board.Slides[0];
        var photo = multiPhotoSlide.Elements.OfType<PhotoShowElement>().FirstOrDefault(x => string.Equals(x.TargetSlide?.Id, photoId, StringComparison.Ordinal));
        // The ending viewbox is taken from this element's outline bounds, not from the photo's
        // stored viewbox, which is only checked for existence.
        var multiPhotoElement = slide.GetMainElement();
        // Both lookups must succeed, or nothing is animated.
        if (photo?.TargetSlideViewbox is not { }) return;
        if (multiPhotoElement is null) return;

        // 为了防止无效的 Visual 画刷，这里主动触发强制刷新
        photo.InvalidateSlideVisual();

        MultiPhotoGhostBrush.Visual = multiPhotoSlide;
        SinglePhotoGhostBrush.Visual = slide;
        SinglePhotoGhostBrush.ViewboxUnits = BrushMappingMode.Absolute;
        SinglePhotoMastOfMultiPhotoGhostTranslateTransform.X = photo.Location.X;
        SinglePhotoMastOfMultiPhotoGhostTranslateTransform.Y = photo.Location.Y;
        SinglePhotoMastOfMultiPhotoGhost.Width = photo.Width;
        SinglePhotoMastOfMultiPhotoGhost.Height = photo.Height;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[0]).From = 0;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[1]).From = 0;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[2]).From = slide.Width;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[3]).From = slide.Height;
        ((RectAnimation)EnlargePhotoStoryboard.Children[4]).From = new Rect(0, 0, slide.Width, slide.Height);
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[5]).From = 0;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[6]).From = null;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[7]).From = null;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[0]).To = photo.Location.X;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[1]).To = photo.Location.Y;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[2]).To = photo.Width;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[3]).To = photo.Height;
        ((RectAnimation)EnlargePhotoStoryboard.Children[4]).To = multiPhotoElement.Outline.GetExternalBounds(true);
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[5]).To = 1;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[6]).To = 1;
        ((DoubleAnimation)EnlargePhotoStoryboard.Children[7]).To = 1;
        // Begin restarts the same storyboard, so any enlarge still running is replaced.
        EnlargePhotoStoryboard.Begin();
    }

    private void Storyboard_Completed(object sender, EventArgs e)
    {
        // Nulling the visuals stops both brushes from showing the slides once the animation ends.
        MultiPhotoGhostBrush.Visual = null;
        SinglePhotoGhostBrush.Visual = null;
    }
}
