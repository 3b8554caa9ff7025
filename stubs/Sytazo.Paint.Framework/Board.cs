// Stand-in for Sytazo.Paint.Framework.Board (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The board control: slides, content scale/offset, current mode and undo history.
    /// </summary>
    public partial class Board : Control
    {
        public static readonly DependencyProperty SlideSizeProperty = DependencyProperty.Register(
            nameof(SlideSize), typeof(Size), typeof(Board), new PropertyMetadata(new Size(1920, 1080)));

        private Slide? _currentSlide;

        public Size SlideSize
        {
            get => (Size) GetValue(SlideSizeProperty);
            set => SetValue(SlideSizeProperty, value);
        }

        public double ContentScaleX
        {
            get => (double) GetValue(ContentScaleXProperty);
            set => SetValue(ContentScaleXProperty, value);
        }

        public double ContentScaleY
        {
            get => (double) GetValue(ContentScaleYProperty);
            set => SetValue(ContentScaleYProperty, value);
        }

        public double ContentScale
        {
            get => ContentScaleX;
            set
            {
                ContentScaleX = value;
                ContentScaleY = value;
                SetValue(ContentScaleProperty, value);
            }
        }

        public Vector ContentOffset
        {
            get => (Vector) GetValue(ContentOffsetProperty);
            set => SetValue(ContentOffsetProperty, value);
        }

        public FittingMode ContentFitting { get; set; }

        public BoardViewbox Viewbox { get; } = new BoardViewbox();

        public Mode? Mode
        {
            get => _mode;
            set
            {
                var old = _mode;
                _mode = value;
                ModeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Mode?>(old, value));
            }
        }

        public IList<Slide> Slides { get; } = new List<Slide>();

        public IUndoRedoProvider UndoRedoProvider { get; set; } = new UndoRedoProvider();

        public Slide? CurrentSlide
        {
            get => _currentSlide;
            set
            {
                var old = _currentSlide;
                CurrentSlideChanging?.Invoke(this, new RoutedPropertyChangedEventArgs<Slide>(old!, value!));
                _currentSlide = value;
                CurrentSlideChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Slide>(old!, value!));
            }
        }

        public event RoutedPropertyChangedEventHandler<Slide>? CurrentSlideChanging;

        public event RoutedPropertyChangedEventHandler<Slide>? CurrentSlideChanged;

        public static Board? GetBoard(DependencyObject element)
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                if (current is Board board)
                {
                    return board;
                }
            }

            return null;
        }

        public static double GetContentScale(DependencyObject element) => GetBoard(element)?.ContentScale ?? 1;

        public static Vector GetContentOffset(DependencyObject element) => GetBoard(element)?.ContentOffset ?? new Vector();

        public static IUndoRedoProvider GetUndoRedoProvider(DependencyObject element) => GetBoard(element)?.UndoRedoProvider ?? new UndoRedoProvider();

        /// <summary>
        /// The element that receives the board's input and rendering.
        /// </summary>
        public static FrameworkElement GetRenderSource(DependencyObject element) =>
            (FrameworkElement?) GetBoard(element) ?? (FrameworkElement) element;
    }
}
