/*
 * Renders a Slide into an image file whose encoder is picked from the path's extension. Each
 * public overload first forces layout so RenderSize is current, then runs a private renderer
 * inside Slide.UseReloadedElements, passing a scale ratio when a target size is given. The
 * renderers draw at native size, at a target width, at a target size with a Stretch mode, or over
 * the union of element bounds, each through RenderTargetBitmap. Every renderer ends by calling
 * TriggerGc, which counts snapshots in shared static state and runs a full collection on every
 * sixth.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media.Imaging;
using Border = System.Windows.Controls.Border;
using Point = System.Windows.Point;

namespace Sytazo.Paint
{
    public static class SlideSnapExtensions
    {
        /// <summary>
        /// Counts saved images across all slides; reset to 0 before it can overflow.
        /// </summary>
        private static int _takeSlidesCount;

        /// <summary>
        /// A full collection runs on the 6th, 12th, 18th snapshot and so on.
        /// </summary>
        private const int TriggerGcSlides = 6;

        public static void TakeSlide(this Slide slide, string path)
        {
            slide.TakeSlide(x => x.TakeSlidePrivate(path, ImageFormat.FromFileName(path)));
        }

        public static void TakeSlide(this Slide slide, string path, double snapWidth)
        {
            slide.TakeSlide(snapWidth, x => x.TakeSlidePrivate(path, ImageFormat.FromFileName(path), snapWidth));
        }

        public static void TakeSlide(
            this Slide slide,
            string path,
            Size imagePixelSize,
            Stretch stretch,
            Color? backgroundColor = null)
        {
            slide.TakeSlide(imagePixelSize, x => x.TakeSlidePrivate(path, ImageFormat.FromFileName(path), imagePixelSize, stretch, backgroundColor ?? Colors.Transparent));
        }

        public static void TakeSlideWithElements(this Slide slide, string path, Size size)
        {
            slide.TakeSlide(size, x => x.TakeSlideWithElementsPrivate(path, ImageFormat.FromFileName(path), size));
        }

        private static void TakeSlide(this Slide slide, Action<Slide> action)
        {
            UpdateLayout(slide);
            slide.UseReloadedElements(action);
        }

        private static void TakeSlide(this Slide slide, double desiredSlideWidth, Action<Slide> action)
        {
            UpdateLayout(slide);
            // Example: a slide 800 wide with a desired width of 400 gives a ratio of 0.5.
            var ratio = desiredSlideWidth / slide.RenderSize.Width;
            slide.UseReloadedElements(ratio, action);
        }

        private static void TakeSlide(this Slide slide, Size desiredSlideSize, Action<Slide> action)
        {
            UpdateLayout(slide);
            // The larger ratio ensures both dimensions reach the target: a 1000x500 slide for
            // 400x400 gives max(0.4, 0.8) = 0.8.
            var ratio = Math.Max(desiredSlideSize.Width / slide.RenderSize.Width, desiredSlideSize.Height / slide.RenderSize.Height);
            slide.UseReloadedElements(ratio, action);
        }

        private static void TakeSlidePrivate(this Slide slide, string path, ImageFormat format)
        {
            // At 96 DPI one pixel equals one device-independent unit, so the image matches the
            // rounded RenderSize.
            var pixelWidth = (int) Math.Round(slide.RenderSize.Width);
            var pixelHeight = (int) Math.Round(slide.RenderSize.Height);

            // FileMode.Create overwrites an existing file at the path.
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(slide);

                var encoder = format.CreateEncoder();

                // ReSharper disable once AssignNullToNotNullAttribute
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
            }

            TriggerGc();
        }

        private static void TakeSlidePrivate(this Slide slide, string path, ImageFormat format, double snapWidth)
        {
            var originWidth = (int) Math.Round(slide.RenderSize.Width);
            // Height keeps the aspect ratio: a 1000x750 slide at width 400 gives 750 * 400 / 1000
            // = 300.
            var snapHeight = (int) Math.Round(((int) Math.Round(slide.RenderSize.Height)) * snapWidth / originWidth);
            var snapWidthInt = (int) Math.Round(snapWidth);

            var bitmap = slide.CreateScaledSlideBitmap(snapWidthInt, snapHeight);
            var image = new BitmapImage();

            image.BeginInit();
            image.DecodePixelWidth = snapWidthInt; // 相当于缩放图片
            image.DecodePixelHeight = snapHeight;
            image.StreamSource = bitmap.ToMemoryStream(format);
            image.EndInit();

            // 解决保存图片之前无法解除内存流锁定的获取 String.Empty 的 kb 问题
            image.Freeze();
            image.SaveToFile(path, true);

            TriggerGc();
        }

        private static void TakeSlidePrivate(
            this Slide slide,
            string path,
            ImageFormat format,
            Size imageSize,
            Stretch stretch,
            Color backgroundColor)
        {
            // 如果不需要 Elements，那么把 Slide 设置成指定范围的拉伸方式产生。
            if (stretch == Stretch.Fill)
            {
                // Fill stretches the slide to the exact size, ignoring aspect ratio, through
                // separate X and Y DPIs in CreateScaledSlideBitmap.
                slide.TakeSlideFillPrivate(path, format, imageSize);
            }
            else
            {
                slide.TakeSlideInNonFillStretchPrivate(path, format, imageSize, stretch, backgroundColor);
            }
        }

        private static void TakeSlideFillPrivate(this Slide slide, string path, ImageFormat format, Size imageSize)
        {
            var pixelWidth = (int) Math.Round(imageSize.Width);
            var pixelHeight = (int) Math.Round(imageSize.Height);
            var bitmap = slide.CreateScaledSlideBitmap(pixelWidth, pixelHeight);

            bitmap.Render(slide);
            ImageFormat.Png.CreateEncoder().Frames.Add(BitmapFrame.Create(bitmap));

            var image = new BitmapImage();

            image.BeginInit();
            image.DecodePixelWidth = pixelWidth; // 相当于缩放图片
            image.DecodePixelHeight = pixelHeight;
            image.StreamSource = bitmap.ToMemoryStream(format);
            image.EndInit();

            // 解决保存图片之前无法解除内存流锁定的获取 String.Empty 的 kb 问题
            image.Freeze();
            image.SaveToFile(path, true);

            TriggerGc();
        }

        private static void TakeSlideInNonFillStretchPrivate(
            this Slide slide,
            string path,
            ImageFormat format,
            Size imageSize,
            Stretch stretch,
            Color backgroundColor)
        {
            var originWidth = (int) Math.Round(slide.RenderSize.Width);
            var originHeight = (int) Math.Round(slide.RenderSize.Height);
            var implicitWidth = (int) Math.Round(imageSize.Width);
            var implicitHeight = (int) Math.Round(imageSize.Height);

            // The Viewbox fits a slide-sized Rectangle, painted by a VisualBrush of the slide,
            // into the image using the given Stretch; the Border background fills any area left
            // uncovered, such as margins from Uniform.
            var border = new Border
            {
                Child = new Viewbox
                {
                    Stretch = stretch,
                    Child = new Rectangle
                    {
                        Fill = new VisualBrush(slide)
                        {
                            Viewbox = new Rect(0, 0, originWidth, originHeight),
                            ViewboxUnits = BrushMappingMode.Absolute
                        },
                        Width = originWidth,
                        Height = originHeight
                    }
                },
                Background = new SolidColorBrush(backgroundColor)
            };

            // Lays out the detached tree at the target size so Render draws it at that size.
            border.Arrange(new Rect(imageSize));

            var bitmap = new RenderTargetBitmap(implicitWidth, implicitHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(border);
            bitmap.SaveToFile(format, path, true);

            TriggerGc();
        }

        private static void TakeSlideWithElementsPrivate(this Slide slide, string path, ImageFormat format, Size imageSize)
        {
            // An empty size falls back to the parent Board's SlideSize, or to the
            // SlideSizeProperty default when the parent is not a Board.
            if (imageSize == default)
            {
                imageSize = slide.Parent is Board board
                    ? board.SlideSize
                    : (Size) Board.SlideSizeProperty.DefaultMetadata.DefaultValue;
            }

            // 使用笔划并集，应该也要包含外边框 Stroke 范围产生
            var slideRect = new Rect(default, new Point(slide.Width, slide.Height));
            var elementBounds = Sytazo.Windows.Mathematics.Geometries.Geometry2D
                .UnionRect(slide.Elements.Select(temp => temp.Outline.GetExternalBounds(true)));

            var inflatedSlideRect = slideRect;
            // A 5-unit tolerance on each side: elements overflowing by less than that still
            // produce a plain slide snapshot.
            inflatedSlideRect.Inflate(new Size(5, 5));

            // No elements gives an empty union, which also captures just the slide.
            if (inflatedSlideRect.Contains(elementBounds) || elementBounds.IsEmpty)
            {
                elementBounds = slideRect;
            }
            else
            {
                // Otherwise the area grows evenly to at least the slide size, then gains a 1/64
                // margin. Example on a 1000x800 slide, bounds x 0..2000, y 100..400: the width
                // stays, the height grows by 250 per side to -150..650, then inflates by 31.25 and
                // 12.5.
                if (elementBounds.Width < slide.Width)
                {
                    elementBounds.Inflate((slide.Width - elementBounds.Width) / 2, 0);
                }

                if (elementBounds.Height < slide.Height)
                {
                    elementBounds.Inflate(0, (slide.Height - elementBounds.Height) / 2);
                }

                elementBounds.Inflate(new Size(elementBounds.Width / 64, elementBounds.Height / 64));
            }

            // The property named Canvas is read by reflection; the brush shows only the
            // elementBounds region of it.
            var visualBrush = new VisualBrush((UIElement) Reflector.GetProperty(slide, "Canvas"))
            {
                Viewbox = elementBounds,
                ViewboxUnits = BrushMappingMode.Absolute
            };

            // The brush's default Fill stretch maps the captured region onto the full image size,
            // so its aspect ratio may change.
            var border = new Border
            {
                Child = new Rectangle
                {
                    Fill = visualBrush,
                    Width = imageSize.Width,
                    Height = imageSize.Height
                },
                Background = slide.GetBackgroundBrush()
            };

            border.Arrange(new Rect(imageSize));

            // The casts truncate fractional image sizes.
            var bitmap = new RenderTargetBitmap((int) imageSize.Width, (int) imageSize.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(border);
            bitmap.SaveToFile(format, path, true);

            TriggerGc();
        }

        /// <summary>
        /// Scaling is done through DPI: 96 times the pixel-to-unit ratio. A slide 1000 wide
        /// rendered into 500 pixels gets dpiX = 48.
        /// </summary>
        private static RenderTargetBitmap CreateScaledSlideBitmap(this Slide slide, int pixelWidth, int pixelHeight)
        {
            // 相当于通过 LayoutTransform 放大 UI
            var horWidthRatio = pixelWidth / slide.RenderSize.Width;
            var horHeightRatio = pixelHeight / slide.RenderSize.Height;
            var dpiX = 96 * horWidthRatio;
            var dpiY = 96 * horHeightRatio;

            var bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, dpiX, dpiY, PixelFormats.Pbgra32);

            bitmap.Render(slide);
            ImageFormat.Png.CreateEncoder().Frames.Add(BitmapFrame.Create(bitmap));
            return bitmap;
        }

        private static void TriggerGc()
        {
            _takeSlidesCount++;

            // The counter returns to 0 when it reaches int.MaxValue, so the increment never
            // overflows.
            if (_takeSlidesCount >= int.MaxValue)
            {
                _takeSlidesCount = 0;
            }

            if (_takeSlidesCount % TriggerGcSlides != 0)
            {
                return;
            }

            // 由于无法通过设置保存某个内存流关闭后，图片已被正确保存，因此尝试进行全局 GC 以解决图片灰度错误，但占用资源极大。
            Task.Run(() =>
            {
                // Collect, wait for finalizers, then collect again so objects released by
                // finalizers are also reclaimed, all off the calling thread.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            });
        }

        /// <summary>
        /// Measures and arranges the slide at its actual size, falling back to Width and Height
        /// when the actual size is 0, so RenderSize is valid before ratios and renders read it.
        /// Each element's layout is then refreshed as well.
        /// </summary>
        private static void UpdateLayout(Slide slide)
        {
            var realWidth = (int) slide.ActualWidth;

            if (realWidth == 0)
            {
                // 可能还未加载，使用 Width 属性
                realWidth = (int) slide.Width;
            }

            var realHeight = (int) slide.ActualHeight;

            if (realHeight == 0)
            {
                realHeight = (int) slide.Height;
            }

            slide.Measure(new Size(realWidth, realHeight));
            slide.Arrange(new Rect(0, 0, realWidth, realHeight));
            slide.UpdateLayout();

            foreach (var element in slide.Elements)
            {
                element.UpdateLayout();
            }
        }

        [Obsolete(
            "此方法的名称与其实际执行的功效不同，请使用更能表意的 TakeSlideWithElements 替代。\r\n" +
            "或者，你本身就是希望只截 Slide，那么请换用其他重载（例如对于本方法，请在后面加上 Stretch 参数）。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void TakeSlide(this Slide slide, string path, Size size)
        {
            // Scales by size.Width alone and then renders with elements at the given size, the
            // same renderer as TakeSlideWithElements.
            slide.TakeSlide(size.Width, x => x.TakeSlideWithElementsPrivate(path, ImageFormat.FromFileName(path), size));
        }
    }
}
