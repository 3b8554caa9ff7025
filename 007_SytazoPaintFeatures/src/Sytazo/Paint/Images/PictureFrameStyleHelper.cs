/*
 * Builds decorative picture frames inside the frame host panel that a Picture supplies, using
 * bitmaps looked up as resources by key. Each builder returns early if any bitmap is missing,
 * before clearing the host, so an existing frame is left alone; otherwise it clears the host and
 * adds a white Border plus one or more Rectangles filled with image brushes. The nine-patch
 * builder switches between a plain nine-grid brush and a SlantGridImage brush depending on
 * rotation and follows later rotation changes. The overlap builder also redraws the picture's
 * image and a second frame layer tilted by six degrees, updating the tilt whenever the slanted
 * image's size changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Windows;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Sytazo.Paint.Images
{
    internal static class PictureFrameStyleHelper
    {
        /// <summary>
        /// 创建九宫格样式的画框
        /// </summary>
        public static void CreateNinePatchPictureFrame
            (Picture picture,
            string image,
            Thickness imageThickness,
            Thickness rectangleThickness,
            Thickness borderThickness,
            Thickness borderMargin)
        {
            // Asks for the host with true before the resource check, so the host is obtained even
            // when the method then returns without building anything.
            Panel pictureFrame = picture.GetStyleFrameHost(true);

            Border border;
            if (picture.TryFindResource(image) is not BitmapImage bitmapImage)
            {
                return;
            }

            // Clearing only after the lookup succeeds keeps any earlier frame when the resource
            // key does not resolve to a BitmapImage.
            pictureFrame.Children.Clear();
            border = new Border()
            {
                Margin = borderMargin,
                BorderBrush = Brushes.White,
                BorderThickness = borderThickness
            };
            var pictureFrameRectangle = new Rectangle()
            {
                Margin = rectangleThickness,
            };
            // Rotation below 1 (for example 0 or 0.5) gets the ordinary nine-grid fill; 1 or more
            // gets the slanted grid image, which is sized to the rectangle through bindings.
            if (picture.Rotation < 1)
            {
                pictureFrameRectangle.Fill = FillImageExtension.CreateAttachedBrush(pictureFrameRectangle, bitmapImage, imageThickness);
            }
            else
            {
                pictureFrameRectangle.Fill = CreateAttachedBrush(pictureFrameRectangle, new SlantGridImage(bitmapImage, imageThickness));
            }
            // Removing the handler before adding it keeps this delegate from being attached twice.
            picture.Rotated -= picture_Rotated;
            picture.Rotated += picture_Rotated;
            // The border is added first and the rectangle second, so the rectangle draws above the
            // border.
            pictureFrame.Children.Add(border);
            pictureFrame.Children.Add(pictureFrameRectangle);

            // Local function capturing the picture, rectangle, bitmap and thickness, so each
            // rotation change can rebuild the fill for this particular frame.
            void picture_Rotated(object sender, Sytazo.Windows.Controls.ValueChangedRoutedEventArgs<double> e)
            {
                // Passing false here, with the null check below, treats a missing host as the
                // frame having gone, and the handler detaches itself.
                Panel frameHost = picture.GetStyleFrameHost(false);
                if (frameHost == null)
                {
                    picture.Rotated -= picture_Rotated;
                    return;
                }
                // If a later frame build has cleared the host, this rectangle is no longer a
                // child, so the stale handler unsubscribes instead of repainting a discarded
                // element.
                if (!frameHost.Children.Contains(pictureFrameRectangle))
                {
                    picture.Rotated -= picture_Rotated;
                    return;
                }
                // Same threshold as at creation: a new rotation below 1 restores the plain
                // nine-grid brush.
                if (e.NewValue < 1)
                {
                    pictureFrameRectangle.Fill = FillImageExtension.CreateAttachedBrush(pictureFrameRectangle, bitmapImage, imageThickness);
                    return;
                }
                pictureFrameRectangle.Fill = CreateAttachedBrush(pictureFrameRectangle, new SlantGridImage(bitmapImage, imageThickness));
            }
        }
        /// <summary>
        /// 创建平铺样式的画框
        /// </summary>
        public static void CreateTiledPictureFrame
            (Picture picture,
            string leftImage,
            string topImage,
            string rightImage,
            string bottomImage,
            Thickness rectangleThickness,
            Thickness borderThickness,
            Thickness borderMargin)
        {
            Panel pictureFrame = picture.GetStyleFrameHost(true);

            // All four edge bitmaps must resolve; the first key that fails ends the method with
            // the host untouched.
            if (picture.TryFindResource(leftImage) is not BitmapImage bitmapImage)
            {
                return;
            }
            if (picture.TryFindResource(topImage) is not BitmapImage bitmapImage2)
            {
                return;
            }
            if (picture.TryFindResource(rightImage) is not BitmapImage bitmapImage3)
            {
                return;
            }
            if (picture.TryFindResource(bottomImage) is not BitmapImage bitmapImage4)
            {
                return;
            }

            pictureFrame.Children.Clear();
            var borderTemp = new Border()
            {
                Margin = borderMargin,
                BorderBrush = Brushes.White,
                BorderThickness = borderThickness
            };

            // One TiledBrushImage combines the four edge bitmaps, in left, top, right, bottom
            // order, into a single visual for the rectangle's brush.
            var pictureFrameExtension = new TiledBrushImage
            (
                 bitmapImage,
                 bitmapImage2,
                 bitmapImage3,
                 bitmapImage4
            );

            var pictureFrameRectangle = new Rectangle()
            {
                Margin = rectangleThickness,
            };

            pictureFrameRectangle.Fill = CreateAttachedBrush(pictureFrameRectangle, pictureFrameExtension);
            pictureFrame.Children.Add(borderTemp);
            pictureFrame.Children.Add(pictureFrameRectangle);
        }

        /// <summary>
        /// 创建绘制到视觉矢量图层的画框（画框遮挡图像显示）
        /// </summary>
        public static void CreateRectOverlapPictureFrame
            (Picture picture,
            string image,
            Thickness imageThickness,
            Thickness rectangleThickness,
            Thickness borderThickness,
            Thickness borderMargin)
        {
            Panel pictureFrame = picture.GetStyleFrameHost(true);
            if (picture.TryFindResource(image) is not BitmapImage bitmapImage)
            {
                return;
            }

            pictureFrame.Children.Clear();

            // Sets the picture's inner clip to a new, default RectangleGeometry before the overlap
            // layers are stacked.
            picture.InnerClip(new RectangleGeometry());
            var border = new Border()
            {
                Margin = borderMargin,
                BorderBrush = Brushes.White,
                BorderThickness = borderThickness
            };
            var pictureFrameRectangle = new Rectangle()
            {
                Margin = rectangleThickness,
            };
            pictureFrameRectangle.Fill = FillImageExtension.CreateAttachedBrush(pictureFrameRectangle, bitmapImage, imageThickness);
            pictureFrame.Children.Add(border);
            pictureFrame.Children.Add(pictureFrameRectangle);

            var picturePresenter = picture.GetCurrentImagePresenter();

            // Repaints the picture's current image presenter through a VisualBrush stretched to
            // fill, so the image becomes a layer that can be rotated inside the frame host.
            var imageRectangle = new Rectangle
            {
                Fill = new VisualBrush(picturePresenter)
                {
                    Stretch = Stretch.Fill
                },
            };
            // Children are stacked in order: border, straight frame, image copy, tilted frame,
            // tilted border, so the tilted frame and border draw over the image copy.
            picture.GetStyleFrameHost(true).Children.Add(imageRectangle);

            var slantGridImage = new SlantGridImage(bitmapImage, imageThickness);

            var pictureFrameRectangle2 = new Rectangle()
            {
                Margin = rectangleThickness,
            };
            pictureFrameRectangle2.Fill = CreateAttachedBrush(pictureFrameRectangle2, slantGridImage);
            pictureFrame.Children.Add(pictureFrameRectangle2);

            var backgroundBorder2 = new Border()
            {
                Margin = borderMargin,
                BorderBrush = Brushes.White,
                BorderThickness = borderThickness
            };

            pictureFrame.Children.Add(backgroundBorder2);

            // The tilt is recomputed on every size change of the slanted image, because the
            // image's width and height are bound to the second rectangle's actual size.
            slantGridImage.SizeChanged -= new SizeChangedEventHandler(OnControlBorderSizeChanged);
            slantGridImage.SizeChanged += new SizeChangedEventHandler(OnControlBorderSizeChanged);

            void OnControlBorderSizeChanged(object sender, SizeChangedEventArgs args)
            {
                Panel frameHost = picture.GetStyleFrameHost(false);
                if (frameHost == null)
                {
                    slantGridImage.SizeChanged -= new SizeChangedEventHandler(OnControlBorderSizeChanged);
                    return;
                }
                // backgroundBorder2 serves as the marker that this overlap frame is still in the
                // host; once it has been cleared away, the handler removes itself.
                if (!frameHost.Children.Contains(backgroundBorder2))
                {
                    slantGridImage.SizeChanged -= new SizeChangedEventHandler(OnControlBorderSizeChanged);
                    return;
                }
                double width = picturePresenter.ActualWidth;
                double height = picturePresenter.ActualHeight;
                // Each layer turns by minus six degrees around its own centre. With a presenter
                // 200 wide and left and right margins of 10, the border's centre x is (200 - 10 -
                // 10) / 2 = 90.
                imageRectangle.RenderTransform = new RotateTransform(-6, width / 2, height / 2);
                backgroundBorder2.RenderTransform = new RotateTransform(-6,
                    (width - borderMargin.Left - borderMargin.Right) / 2,
                    (height - borderMargin.Top - borderMargin.Bottom) / 2);
                pictureFrameRectangle2.RenderTransform = new RotateTransform(-6,
                    (width - rectangleThickness.Left - rectangleThickness.Right) / 2,
                    (height - rectangleThickness.Top - rectangleThickness.Bottom) / 2);
            }
        }

        /// <summary>
        /// Binds the visual's Width and Height to the target's ActualWidth and ActualHeight and
        /// wraps it in a VisualBrush, so the brush content always has the size of the element it
        /// fills.
        /// </summary>
        private static Brush CreateAttachedBrush(FrameworkElement target, FrameworkElement imageVisual)
        {
            imageVisual.SetBinding(
                          FrameworkElement.WidthProperty,
                          new System.Windows.Data.Binding
                          {
                              Source = target,
                              Path = new PropertyPath("ActualWidth")
                          });
            imageVisual.SetBinding(
                          FrameworkElement.HeightProperty,
                          new System.Windows.Data.Binding
                          {
                              Source = target,
                              Path = new PropertyPath("ActualHeight")
                          });

            return new VisualBrush(imageVisual);
        }
    }
}
