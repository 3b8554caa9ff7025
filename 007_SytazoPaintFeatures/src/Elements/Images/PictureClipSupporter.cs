/*
 * Extension helpers that move between a picture's clip frame, its Viewbox and a stored clip
 * region. ImageClip converts a clip rectangle given in displayed-picture coordinates into
 * OriginalSize units for Viewbox. It then shifts Bounds by the change that the picture's Rotation
 * makes to the centre offset. SetViewBoxRectByRegion restores ClippingShape and Viewbox from a
 * stored rectangle or ellipse region, and uses Restrict to replace sizes that are not positive.
 * ToRegion goes the other way, turning a rectangle plus a shape into such a region.
 */
using System.Windows;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Elements.Images
{
    public static class PictureClipSupporter
    {
        /// <summary>
        /// Copies the requested size into the out values, then falls back on each axis separately
        /// to OriginalSize when the value is zero or negative. For example, (0, 50) on a 300x200
        /// original gives width 300 and height 50. NaN passes through unchanged because the
        /// comparison with 0 is false.
        /// </summary>
        public static void Restrict(this Picture picture,double oriWidth,double oriHeight, out double width, out double height)
        {
            width= oriWidth;
            height= oriHeight;

            if (width <= 0)
            {
                width = picture.OriginalSize.Width;
            }

            if (height <= 0)
            {
                height = picture.OriginalSize.Height;
            }
        }

        public static void ImageClip(this Picture picture, Rect pictureBounds, Rect clipFrameBounds, ClippingShape clippingShape)
        {
            double rateX, rateY;
            // The rates scale original image size to displayed size. For example, a 200x100 image
            // shown in 400x200 bounds gives 2 on both axes, so a clip frame of (40,20,100,50)
            // becomes the Viewbox (20,10,50,25).
            rateX = pictureBounds.Width / picture.OriginalSize.Width;
            rateY = pictureBounds.Height / picture.OriginalSize.Height;

            //clipFrameBounds是相对于originBounds的相对位置坐标和大小
            picture.Viewbox = new Rect(clipFrameBounds.Left / rateX, clipFrameBounds.Top / rateY, clipFrameBounds.Width / rateX, clipFrameBounds.Height / rateY);

            //求解OrigenBound的中心点转换为屏幕坐标系，顺时针旋转图片角度求得的值与现在图片中心点与origin图片中心点差得向量模值。
            //计算原始图片框的中心点
            Point originCenter = Geometry2D.Center(pictureBounds);
            //计算新的图片模版框中心点
            Rect newClipFrameRect = new Rect(pictureBounds.Left + clipFrameBounds.Left, pictureBounds.Top + clipFrameBounds.Top, clipFrameBounds.Width, clipFrameBounds.Height);
            // The clip frame's Left and Top are relative to the picture, so they are added to
            // pictureBounds to get screen coordinates before the centres are compared.
            Point newClipFrameCenter = Geometry2D.Center(newClipFrameRect);

            //计算需要把 裁取后的图片 垂直方向移动的距离
            Vector moveVector = new Vector(newClipFrameCenter.X - originCenter.X, originCenter.Y - newClipFrameCenter.Y);

            //对moveDistance移动向量以图片旋转角度位置,得到一个旋转后的向量
            Vector rotatedVector = Geometry2D.Rotate(moveVector, picture.Rotation) - moveVector ;

            // moveVector's Y was flipped to point upward, so the rotated difference is added on X
            // but subtracted on Y to return to screen axes. If rotation leaves the vector
            // unchanged, the difference is zero and Bounds equals the clip frame rectangle.
            picture.Bounds = new Rect(newClipFrameRect.Left + rotatedVector.X, newClipFrameRect.Top - rotatedVector.Y, newClipFrameRect.Width, newClipFrameRect.Height);

            picture.ClippingShape = clippingShape;

            // The effect is refreshed only when one is present, and only after Bounds and
            // ClippingShape hold their new values.
            if (!picture.ElementEffect.HaveEffect) return;

            picture.ElementEffect?.RefreshEffect();
        }

        /// <summary>
        /// A rectangle or ellipse region sets both ClippingShape and Viewbox; a null or other
        /// region leaves the picture unchanged. An ellipse centred at (50,40) with radii 20 and 10
        /// gives the Viewbox (30,30,40,20). A zero radius falls back to the original size through
        /// Restrict.
        /// </summary>
        public static void SetViewBoxRectByRegion(this Picture picture, Region region)
        {
            double oriWidth;
            double oriheight;
            if (region is RectangleRegion rectangleRegion)
            {
                picture.ClippingShape = ClippingShape.Rectangle;

                picture.Restrict(rectangleRegion.Width, rectangleRegion.Height, out oriWidth, out oriheight);

                picture.Viewbox = new Rect
                {
                    Location = new Point(rectangleRegion.Left, rectangleRegion.Top),
                    Width = oriWidth,
                    Height = oriheight
                };
            }

            if (region is EllipseRegion ellipseRegion)
            {
                picture.ClippingShape = ClippingShape.Ellipse;

                picture.Restrict(ellipseRegion.RadiusX * 2, ellipseRegion.RadiusY * 2, out oriWidth, out oriheight);

                picture.Viewbox = new Rect
                {
                    Location = new Point(ellipseRegion.CenterX - ellipseRegion.RadiusX, ellipseRegion.CenterY - ellipseRegion.RadiusY),
                    Width = oriWidth,
                    Height = oriheight
                };
            }
        }

        /// <summary>
        /// Inverse of SetViewBoxRectByRegion: with Ellipse, the rect (0,0,100,60) becomes centre
        /// (50,30) with radii 50 and 30. Others and any unlisted value give null, so callers must
        /// handle a missing region.
        /// </summary>
        public static Region? ToRegion(this Rect rect, ClippingShape clippingShape)
        {
            switch (clippingShape)
            {
                case ClippingShape.Rectangle:
                    return new RectangleRegion(rect.Left, rect.Top, rect.Width, rect.Height);
                case ClippingShape.Ellipse:
                    Point centerpoint = Geometry2D.Center(rect);
                    return new EllipseRegion(centerpoint.X, centerpoint.Y, rect.Width / 2, rect.Height / 2);
                case ClippingShape.Others:
                    return null;
            }

            return null;
        }
    }
}
