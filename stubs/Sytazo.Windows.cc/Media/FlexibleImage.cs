// Stand-in for Sytazo.Windows.Media.FlexibleImage (the maker's WPF library).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Windows.Media
{
    /// <summary>
    /// Shows an image file, or the part of it in <see cref="Viewbox"/> (relative units).
    /// </summary>
    public class FlexibleImage : Image
    {
        private string? _fileName;
        private Rect _viewbox = new Rect(0, 0, 1, 1);

        public static readonly DependencyProperty RenderingModeProperty = DependencyProperty.RegisterAttached(
            "RenderingMode", typeof(BitmapRenderingMode), typeof(FlexibleImage),
            new FrameworkPropertyMetadata(BitmapRenderingMode.HighQuality, FrameworkPropertyMetadataOptions.Inherits,
                (d, e) => RenderOptions.SetBitmapScalingMode(d, (BitmapRenderingMode)e.NewValue == BitmapRenderingMode.LowQuality ? BitmapScalingMode.LowQuality : BitmapScalingMode.HighQuality)));

        /// <summary>
        /// The scaling quality of the images inside the element.
        /// </summary>
        public static void SetRenderingMode(DependencyObject element, BitmapRenderingMode value) => element.SetValue(RenderingModeProperty, value);

        public static readonly DependencyProperty OutOfTreeSizeProperty = DependencyProperty.RegisterAttached(
            "OutOfTreeSize", typeof(Size), typeof(FlexibleImage), new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The size images inside the element are decoded at while they are not shown.
        /// </summary>
        public static void SetOutOfTreeSize(DependencyObject element, Size value) => element.SetValue(OutOfTreeSizeProperty, value);

        public FlexibleImage()
        {
            Stretch = Stretch.Fill;
        }

        public string? FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                Update();
            }
        }

        public Rect Viewbox
        {
            get => _viewbox;
            set
            {
                _viewbox = value;
                Update();
            }
        }

        public Size NaturalSize { get; private set; }

        public ImageSource? CurrentImage => Source;

        private void Update()
        {
            if (string.IsNullOrEmpty(_fileName))
            {
                Source = null;
                return;
            }

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(_fileName, UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            NaturalSize = new Size(bitmap.PixelWidth, bitmap.PixelHeight);
            var rect = new Int32Rect((int) (_viewbox.X * bitmap.PixelWidth), (int) (_viewbox.Y * bitmap.PixelHeight),
                Math.Max(1, (int) (_viewbox.Width * bitmap.PixelWidth)), Math.Max(1, (int) (_viewbox.Height * bitmap.PixelHeight)));
            Source = _viewbox == new Rect(0, 0, 1, 1) ? bitmap : new CroppedBitmap(bitmap, rect);
        }
    }
}
