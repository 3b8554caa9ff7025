/*
 * Presents an animated GIF as a picture element. A grid shows a static thumbnail until it is
 * loaded, then swaps in a lazily created GifImage and plays it; on unload it stops playback and
 * puts the thumbnail back. The shared _gifImage field is created on initialization or on first
 * load, and dropped on termination or source change, then re-read from FileInfo. CanHandle accepts
 * a file only when its animation reports more than one image, and OriginalSize needs _gifImage to
 * exist.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Media;


namespace Sytazo.Paint.Features.Elements.Images
{
    public sealed class AnimationImageAdapter : PictureAdapter, IMultiFrameImage
    {
        private GifImage _gifImage;

        private GifAnimation GifAnimation
        {
            get => _gifImage.GifAnimation;
        }

        private FlexibleImage Thumbnail { get; set; }

        protected override FrameworkElement CreatePresenterCore()
        {
            // Created once and reused when the presenter is rebuilt; it is what the grid shows
            // before Loaded fires.
            Thumbnail ??= new FlexibleImage { FileName = FileInfo.FullName };

            var grid = new Grid
            {
                Children = { Thumbnail }
            };

            // These two handlers swap the grid between thumbnail and animation, so playback only
            // runs while the grid is loaded.
            grid.Loaded += OnLoaded;
            grid.Unloaded += OnUnloaded;

            return grid;
        }

        protected override void OnTerminating()
        {
            RemoveGifImage();
        }

        protected override void OnInitialized()
        {
            InitGifImage();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (Grid)Presenter;

            InitGifImage();

            // On a repeated Loaded the first child is already the animation and is left alone;
            // after an unload it is the thumbnail and gets replaced.
            if (!grid.Children[0].Equals(_gifImage))
            {
                grid.Children.Clear();
                grid.Children.Add(_gifImage);
            }

            Play();
        }

        private void InitGifImage()
        {
            // Keeps a single instance across loads; only RemoveGifImage resets it to null, so the
            // next call reads the file again.
            _gifImage ??= CreateGifImage(FileInfo.FullName);
        }

        private static GifImage CreateGifImage(string filePath)
        {
            var gifImage = new GifImage();
            gifImage.BeginInit();
            gifImage.FileName = filePath;
            gifImage.EndInit();
            return gifImage;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();

            if (Thumbnail is null || Presenter is not Grid grid)
            {
                return;
            }

            grid.Children.Clear();
            grid.Children.Add(Thumbnail);
        }

        protected internal override bool CanHandle(string fileName)
        {
            // A throwaway instance is built just to count images; a single-image GIF gives 1 and
            // is rejected.
            var gifImage = CreateGifImage(fileName);
            return gifImage.GifAnimation.CheckImageCount() > 1;
        }

        public void Play()
        {
            _gifImage?.Play();
        }

        public void Stop()
        {
            _gifImage?.Stop();
        }

        private void LoadGifImage(string fileName)
        {
            var grid = (Grid)Presenter;
            grid.Children.Clear();

            // FileInfo is replaced before InitGifImage so a fresh instance reads this file; if
            // _gifImage were still set, the old one would be reused.
            FileInfo = new FileInfo(fileName);
            InitGifImage();
            grid.Children.Add(_gifImage);
            _gifImage.GifAnimation.Init(false);
        }

        private void RemoveGifImage()
        {
            if (_gifImage is null) return;

            var grid = (Grid)Presenter;

            // Stopped before the reference is dropped so the discarded image is not left playing.
            Stop();
            _gifImage = null;

            grid.Children.Clear();
        }

        public override Size OriginalSize
        {
            get => new(GifAnimation.LogicalWidth, GifAnimation.LogicalHeight);
        }

        protected override void OnSourceChanged(string oldValue, string newValue)
        {
            // Order matters: removal nulls the field so LoadGifImage creates a new instance from
            // the updated FileInfo, and only then can Play start it.
            RemoveGifImage();
            LoadGifImage(FileInfo.FullName);
            Play();
        }
    }
}
