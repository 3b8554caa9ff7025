/*
 * Stores an image-ink stroke as an image, a scale and a list of centre points. It renders the
 * stroke by drawing the whole image, sized by the drawing attributes, centred on every point.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// 图像墨水用到的墨水
	/// </summary>
	public class ImageStroke : StrokeBase
	{
		/// <summary>
		/// 墨水图片
		/// </summary>
		internal BitmapImage InkImage { get; }

		/// <summary>
		/// 图片墨水大小(缩放程度)
		/// </summary>
		public double BitmapScale { get; set; }

		/// <summary>
		/// 构造一个ImageStroke
		/// </summary>
		/// <param name="stylusPoints">坐标点集合</param>
		/// <param name="inkImage">绘制的图片</param>
		/// <param name="bitmapScale">图片墨水大小(缩放程度)</param>
		public ImageStroke(StylusPointCollection stylusPoints, BitmapImage inkImage, double bitmapScale)
		{
			this.InkImage = inkImage;
			this.StylusPoints = stylusPoints;
			this.BitmapScale = bitmapScale;
			// Drawing size is the image's pixel size times the scale, the same rule
			// ImageDynamicInk uses for its live stamps.
			this.DrawingAttributes.Width = inkImage.PixelWidth * bitmapScale;
			this.DrawingAttributes.Height = inkImage.PixelHeight * bitmapScale;
		}

		/// <inheritdoc />
		protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
		{
			// Freezing the image makes it immutable, so repeated draws need no change tracking.
			if (this.InkImage.CanFreeze)
			{
				this.InkImage.Freeze();
			}

			double w = drawingAttributes.Width;
			double h = drawingAttributes.Height;

			foreach (var point in this.StylusPoints)
			{
				Rect rect = new Rect(point.X - w / 2d, point.Y - h / 2d, w, h);
				drawingContext.DrawImage(this.InkImage, rect);
			}
		}
	}
}
