/*
 * Static helpers that apply crop-to-shape to a picture host. They decide whether crop-to-shape
 * applies, shrink the host's margin to the clip bounds, and replace the cover panel drawn over the
 * picture.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 图片裁剪形状公用实现
    /// </summary>
    internal static class PictureCroppingShapeAdapter
    {
        /// <summary>
        /// All three conditions must hold: no preset style, crop info present, and a line-style
        /// frame.
        /// </summary>
        internal static bool IsNeedUseCropToShape(Picture picture, PictureRahmenInfo rahmenInfo)
        {
            return picture.PicturePresetStyle == PicturePresetStyleType.None &&
                   picture.PictureCropToShapeInfo != null &&
                   rahmenInfo is LineRahmenInfo;
        }

        internal static void SetPictureFillAdaptation(Border pictureHost, Size pictureSize, PictureCropToShapeInfo cropToShapeInfo)
        {
            if (cropToShapeInfo == null)
            {
                return;
            }

            if (double.IsNaN(pictureSize.Height) || double.IsNaN(pictureSize.Width))
            {
                //避免资源未导入就修改图片宽高，造成代码错误
                return;
            }

            var clipsGeometry = cropToShapeInfo.GetClipGeometry(pictureSize);
            if (clipsGeometry == null)
            {
                // With no clip geometry the margin is reset, so the picture fills the host again.
                pictureHost.Margin = new Thickness(0);
                return;
            }

            // 图片会取整数进行绘制，使用向下取整取值的目的是为了出血框更小
            double left = System.Math.Floor(clipsGeometry.Bounds.Left);
            double top = System.Math.Floor(clipsGeometry.Bounds.Top);
            // For example, a 200×100 picture with clip bounds from 10.6,5.2 to 190.4,95.9 gives
            // margins 10, 5, floor(9.6)=9 and floor(4.1)=4.
            double right = System.Math.Floor(pictureSize.Width - clipsGeometry.Bounds.Right);
            double bottom = System.Math.Floor(pictureSize.Height - clipsGeometry.Bounds.Bottom);
            pictureHost.Margin = new Thickness(left, top, right, bottom);
        }

        internal static void RemovePictureFillAdaptation(Border pictureHost)
        {
            pictureHost.Margin = new Thickness(0);
        }

        internal static void UpdatePictureCropToShapeCover(PictureCropToShapeInfo cropToShapeInfo, Panel cropToShapeCoverFrameHost)
        {
            if (cropToShapeInfo == null || cropToShapeCoverFrameHost == null)
            {
                return;
            }

            // Clearing first keeps at most one cover panel; any other children of the host are
            // removed as well.
            RemovePictureCropToShapeCover(cropToShapeCoverFrameHost);
            var panel = new PictureCropToShapePanel(cropToShapeInfo);
            cropToShapeCoverFrameHost.Children.Add(panel);
        }

        internal static void RemovePictureCropToShapeCover(Panel cropToShapeCoverFrameHost)
        {
            cropToShapeCoverFrameHost.Children.Clear();
        }
    }
}
