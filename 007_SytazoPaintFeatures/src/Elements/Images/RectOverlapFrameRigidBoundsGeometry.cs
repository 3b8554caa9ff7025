/*
 * Builds a frame outline for an overlapping-rectangle style. The image size is grown by ten units
 * per width-index step on every side, then merged with a copy of itself turned slightly about its
 * centre.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal class RectOverlapFrameRigidBoundsGeometry: IImageRahmenRigidBoundsGeometry
    {
        public Geometry GetRigidBoundsGeometry(ImageRahmenInfo rahmenInfo, Rect bounds)
        {
            Thickness offset = new Thickness(rahmenInfo.ImageRahmenWidthIndex * 10);
            RectangleGeometry rectangleGeometry = new RectangleGeometry(new Rect(new Size(bounds.Width, bounds.Height)));
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(
                new ScaleTransform((bounds.Width + offset.Left + offset.Right) / bounds.Width,
                    (bounds.Height + offset.Top + offset.Bottom) / bounds.Height));
            transformGroup.Children.Add(new TranslateTransform(-offset.Left, -offset.Top));
            rectangleGeometry.Transform = transformGroup;

            //旋转几何图形
            Rect rectBounds = rectangleGeometry.Rect;
            // Clone deep-copies the transform group, so adding the rotation to the copy leaves the
            // original rectangle unrotated. The 354-degree turn runs after the scale and shift,
            // about the centre of the unscaled rectangle.
            var rotateRectangleGeometry = rectangleGeometry.Clone();
            (rotateRectangleGeometry.Transform as TransformGroup).Children.Add(new RotateTransform(354, rectBounds.Width / 2f, rectBounds.Height / 2f));
            //合并几何图形
            return Geometry.Combine(rectangleGeometry, rotateRectangleGeometry, GeometryCombineMode.Union, null);
        }

    }
}
