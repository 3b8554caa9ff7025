// Stand-in for Sytazo.Paint.Framework.Board (the maker's whiteboard framework): the members the
// photo shows and the ink modes use: dependency properties, slide navigation, utility elements and
// stylus plug-ins.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Framework
{
    public partial class Board : IStylusPlugInSource
    {
        public static readonly DependencyProperty ContentScaleProperty = DependencyProperty.Register(
            nameof(ContentScale), typeof(double), typeof(Board), new PropertyMetadata(1d));

        public static readonly DependencyProperty ContentScaleXProperty = DependencyProperty.Register(
            nameof(ContentScaleX), typeof(double), typeof(Board), new PropertyMetadata(1d));

        public static readonly DependencyProperty ContentScaleYProperty = DependencyProperty.Register(
            nameof(ContentScaleY), typeof(double), typeof(Board), new PropertyMetadata(1d));

        public static readonly DependencyProperty ContentOffsetProperty = DependencyProperty.Register(
            nameof(ContentOffset), typeof(Vector), typeof(Board), new PropertyMetadata(default(Vector)));

        /// <summary>
        /// The slide size boards start with.
        /// </summary>
        public static Size DefaultSlideSize { get; } = new Size(1920, 1080);

        private readonly List<UIElement> _boardUtilities = new List<UIElement>();
        private Mode? _mode;

        public event RoutedPropertyChangedEventHandler<Mode?>? ModeChanged;

        public static double GetContentScaleX(DependencyObject element) => GetBoard(element)?.ContentScaleX ?? 1;

        public static double GetContentScaleY(DependencyObject element) => GetBoard(element)?.ContentScaleY ?? 1;

        StylusPlugInCollection IStylusPlugInSource.StylusPlugIns => StylusPlugIns;

        public StylusPlugInCollection GetStylusPlugins() => StylusPlugIns;

        /// <summary>
        /// Elements shown over the slides, such as live-ink canvases.
        /// </summary>
        public void AddBoardUtilitiesElement(UIElement element)
        {
            if (!_boardUtilities.Contains(element))
            {
                _boardUtilities.Add(element);
                AddLogicalChild(element);
            }
        }

        public bool ContainsBoardUtilitiesElement(UIElement element) => _boardUtilities.Contains(element);

        public void RemoveBoardUtilitiesElement(UIElement element)
        {
            if (_boardUtilities.Remove(element))
            {
                RemoveLogicalChild(element);
            }
        }

        public int GetSlideIndex(Slide? slide) => slide == null ? -1 : Slides.IndexOf(slide);

        public Slide? GetSlide(int index) => index >= 0 && index < Slides.Count ? Slides[index] : null;

        public Slide? GetSlideById(string id) => Slides.FirstOrDefault(x => x.Id == id);

        public void GoTo(int index)
        {
            if (GetSlide(index) is { } slide)
            {
                CurrentSlide = slide;
            }
        }

        public void GoTo(Slide slide) => GoTo(GetSlideIndex(slide));

        public void GoToNextSlide() => GoTo(GetSlideIndex(CurrentSlide) + 1);

        public void GoToPreviousSlide() => GoTo(GetSlideIndex(CurrentSlide) - 1);

        public void Insert(Slide slide) => InsertAt(slide, Slides.Count);

        public void InsertAt(Slide slide, int index)
        {
            Slides.Insert(index, slide);
            AddLogicalChild(slide);
            if (CurrentSlide == null)
            {
                CurrentSlide = slide;
            }
        }

        public void Delete(Slide slide) => Delete(new[] { slide });

        public void Delete(IEnumerable<Slide> slides)
        {
            foreach (var slide in slides.ToList())
            {
                if (Slides.Remove(slide))
                {
                    RemoveLogicalChild(slide);
                }
            }

            if (CurrentSlide != null && !Slides.Contains(CurrentSlide))
            {
                CurrentSlide = Slides.FirstOrDefault();
            }
        }
    }
}
