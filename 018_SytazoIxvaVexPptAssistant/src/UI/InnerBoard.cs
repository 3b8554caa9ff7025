using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    /// <summary>
    /// A white board over the slide show to write on. It follows
    /// <see cref="MainViewModel.IsInnerBoardVisible"/>: it slides down from
    /// <see cref="InitializeY"/> when that turns true and slides back up before it turns false.
    /// </summary>
    public class InnerBoard : UserControl, IDisposable
    {
        private readonly InkCanvas _inkCanvas;
        private readonly TranslateTransform _translateTransform = new TranslateTransform();
        private MainViewModel? _viewModel;

        public InnerBoard()
        {
            _inkCanvas = new InkCanvas { Background = Brushes.White };
            Content = _inkCanvas;
            RenderTransform = _translateTransform;
            Visibility = Visibility.Collapsed;
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The Y offset the board starts from and returns to, above the top edge.
        /// </summary>
        public double InitializeY { get; set; }

        public void ClearInkCanvas()
        {
            _inkCanvas.Strokes.Clear();
        }

        /// <summary>
        /// Slides the board up, then hides it and clears the view model's flag.
        /// </summary>
        public void HideInnerBoardAfterAnimation()
        {
            var animation = new DoubleAnimation(InitializeY, TimeSpan.FromMilliseconds(300))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn },
            };
            animation.Completed += (_, _) =>
            {
                Visibility = Visibility.Collapsed;
                if (_viewModel != null)
                {
                    _viewModel.IsInnerBoardVisible = false;
                }
            };
            _translateTransform.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        private void Show()
        {
            Visibility = Visibility.Visible;
            var animation = new DoubleAnimation(InitializeY, 0, TimeSpan.FromMilliseconds(300))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
            };
            _translateTransform.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            _viewModel = e.NewValue as MainViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        private void ViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MainViewModel.IsInnerBoardVisible) || _viewModel == null)
            {
                return;
            }

            if (_viewModel.IsInnerBoardVisible && Visibility != Visibility.Visible)
            {
                Show();
            }
            else if (!_viewModel.IsInnerBoardVisible)
            {
                Visibility = Visibility.Collapsed;
            }
        }

        public void Dispose()
        {
            DataContextChanged -= OnDataContextChanged;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                _viewModel = null;
            }

            _inkCanvas.Strokes.Clear();
        }
    }
}
