/*
 * Builds the rectangle a picture frame occupies around an image's bounds, grown outward on each
 * side by an offset chosen from the frame's width index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal class ImageRahmenRigidBoundsGeometry: IImageRahmenRigidBoundsGeometry
    {
        public List<Thickness> OffsetList { get; } = new List<Thickness>();

        // 范例：new ImageRahmenRigidBoundsGeometry(new Thickness(2.1,3.0,3.0,214.0))
        public ImageRahmenRigidBoundsGeometry(params Thickness[] offsetList)
        {
            // With no arguments, OffsetList stays the empty list from its initializer, and
            // GetRigidBoundsGeometry then uses the computed fallback offset.
            if (offsetList == null || offsetList.Length == 0)
            {
                return;
            }
            OffsetList = offsetList.ToList();
        }

        public Geometry GetRigidBoundsGeometry(ImageRahmenInfo rahmenInfo, Rect bounds)
        {
            Thickness offset = new Thickness();
            // Index N selects OffsetList[N-1] when the list holds at least N entries. Otherwise
            // every side is offset by N*10; for example, index 3 with an empty list gives 30 on
            // each side.
            if (OffsetList == null || OffsetList.Count <
                rahmenInfo.ImageRahmenWidthIndex)
            {
                offset = new Thickness(rahmenInfo.ImageRahmenWidthIndex * 10);
            }
            else
            {
                offset = OffsetList[rahmenInfo.ImageRahmenWidthIndex - 1];
            }
            RectangleGeometry rectangleGeometry = new RectangleGeometry(new Rect(new Size(bounds.Width, bounds.Height)));
            var transformGroup = new TransformGroup();
            // The size-only rectangle is scaled by (width+left+right)/width and then shifted by
            // (-left,-top). For width 100 with offsets 5 and 7, the scale is 1.12 and the result
            // spans -5 to 107.
            transformGroup.Children.Add(
                new ScaleTransform((bounds.Width + offset.Left + offset.Right) / bounds.Width,
                    (bounds.Height + offset.Top + offset.Bottom) / bounds.Height));
            transformGroup.Children.Add(new TranslateTransform(-offset.Left, -offset.Top));
            rectangleGeometry.Transform = transformGroup;
            return rectangleGeometry;
        }
    }
}
