/*
 * Paints Image as repeated tiles over a board of BoardWidth by BoardHeight. Every registered
 * property is marked AffectsRender, so changing any of them reruns OnRender. OnRender snaps
 * ContentOffset to whole image steps, places a rectangle two image sizes larger than the board,
 * divides its position and size by the content scale, and fills it with a tiling ImageBrush at the
 * image's own size. Nothing is drawn while Image is null.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Controls
{
    public class TileImageBackground : FrameworkElement
    {
        public static DependencyProperty ImageProperty = DependencyProperty.Register(
            nameof(Image),
            typeof(ImageSource),
            typeof(TileImageBackground),
            new FrameworkPropertyMetadata(default(ImageSource), FrameworkPropertyMetadataOptions.AffectsRender));

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public static DependencyProperty ContentOffsetProperty = DependencyProperty.Register(
            nameof(ContentOffset),
            typeof(Vector),
            typeof(TileImageBackground),
            new FrameworkPropertyMetadata(default(Vector), FrameworkPropertyMetadataOptions.AffectsRender));

        public Vector ContentOffset
        {
            get => (Vector)GetValue(ContentOffsetProperty);
            set => SetValue(ContentOffsetProperty, value);
        }

        public static DependencyProperty ContentScaleXProperty = DependencyProperty.Register(
            nameof(ContentScaleX),
            typeof(double),
            typeof(TileImageBackground),
            new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.AffectsRender));

        public double ContentScaleX
        {
            get => (double)GetValue(ContentScaleXProperty);
            set => SetValue(ContentScaleXProperty, value);
        }

        public static DependencyProperty ContentScaleYProperty = DependencyProperty.Register(
            nameof(ContentScaleY),
            typeof(double),
            typeof(TileImageBackground),
            new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.AffectsRender));

        public double ContentScaleY
        {
            get => (double)GetValue(ContentScaleYProperty);
            set => SetValue(ContentScaleYProperty, value);
        }

        public static DependencyProperty BoardWidthProperty = DependencyProperty.Register(
            nameof(BoardWidth),
            typeof(double),
            typeof(TileImageBackground),
            new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.AffectsRender));

        public double BoardWidth
        {
            get => (double)GetValue(BoardWidthProperty);
            set => SetValue(BoardWidthProperty, value);
        }

        public static DependencyProperty BoardHeightProperty = DependencyProperty.Register(
            nameof(BoardHeight),
            typeof(double),
            typeof(TileImageBackground),
            new FrameworkPropertyMetadata(default(double), FrameworkPropertyMetadataOptions.AffectsRender));

        public double BoardHeight
        {
            get => (double)GetValue(BoardHeightProperty);
            set => SetValue(BoardHeightProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Image is null) return;
            // 1. 背景内容偏移量
            var x = ContentOffset.X;
            var y = ContentOffset.Y;

            // 2. 白板宽、高
            var width = BoardWidth;
            var height = BoardHeight;

            // 3. 将偏移量按图片大小对齐，得到平铺的起点
            var offsetX = -(x - (x % Image.Width));
            var offsetY = -(y - (y % Image.Height));

            // 4. 当起点小于等于 0 时，再往左上多移出一个图片的宽、高，使平铺能够填满白板
            if (offsetX <= 0)
            {
                // Continuing the example, -200 becomes -300 while 200 stays. x = 0 gives -0, which
                // also counts as <= 0, so the start moves to -100.
                offsetX -= Image.Width;
            }

            if (offsetY <= 0)
            {
                offsetY -= Image.Height;
            }

            // ContentScaleX and ContentScaleY default to 0, and every coordinate here is divided
            // by them, so they must be set to nonzero values before anything useful is drawn.
            var rect = new Rect(
                offsetX / ContentScaleX,
                offsetY / ContentScaleY,
                (width + Image.Width * 2) / ContentScaleX,
                (height + Image.Height * 2) / ContentScaleY);

            // Absolute viewport units make each tile exactly Image.Width by Image.Height instead
            // of a fraction of the filled rectangle.
            var brush = new ImageBrush(Image)
            {
                TileMode = TileMode.Tile,
                ViewportUnits = BrushMappingMode.Absolute,
                Viewport = new Rect(0, 0, Image.Width, Image.Height)
            };

            drawingContext.DrawRectangle(brush, null, rect);
        }
    }
}
