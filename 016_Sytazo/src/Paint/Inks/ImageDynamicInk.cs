/*
 * Draws an image-stamp ink while input arrives. The first point places one copy of the image, and
 * a later point adds another only once the path leaves the image footprint around the last copy.
 * Copies are separate visuals, and their centres are kept in _drawPoints. AsStatic makes those
 * centres relative to the stamps' overall top-left corner, builds an ImageStroke from them and
 * wraps it in an ImageInk placed at that corner.
 */
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using LineSegment = Sytazo.Windows.Mathematics.Geometries.LineSegment;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// ImageDynamicInk
	/// </summary>
	public class ImageDynamicInk : DynamicInk
	{
		/// <summary>
		/// Centres of the stamps actually drawn, while Points keeps every input point.
		/// </summary>
		private readonly StylusPointCollection _drawPoints;
		private readonly BitmapImage _inkImage;
		/// <summary>
		/// Image size on screen is the pixel size times the scale; a 40 by 20 pixel image at scale
		/// 0.5 gives 20 by 10.
		/// </summary>
		private readonly double _strokeWidth, _strokeHeight;
		private readonly double _bitmapScale;
		private StylusPoint _beginPoint;

		/// <summary>
		/// ImageDynamicInk
		/// </summary>
		public ImageDynamicInk(UIElement adornedElement, InkBoardSettings state, double stateInkScale) : base(adornedElement, state)
		{
			this.IsHitTestVisible = false;

			_inkImage = state.InkImage;
			_bitmapScale = stateInkScale;//图片墨水大小(缩放程度)
			_strokeWidth = state.InkImage.PixelWidth * _bitmapScale;
			_strokeHeight = state.InkImage.PixelHeight * _bitmapScale;
			_drawPoints = new();
		}

		/// <inheritdoc />
		protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
		{
			// The point is stored before CalculateDrawPoint runs, because that method uses the
			// count of Points to recognise the first point.
			this.Points.Add(point);//鼠标路径点集

			var calcPoint = this.CalculateDrawPoint(point);//图片绘制点集(开始时中心落点，之后当鼠标移动时有“跳点”)
			// Points inside the last stamp's footprint draw nothing, and base.OnAppendPoint is
			// reached only when a stamp was placed.
			if (!calcPoint.HasValue)
			{
				return;
			}

			var drawP = this.GetTopLeftPoint(calcPoint.Value.ToPoint());//左上角开始绘制
			var p = new StylusPoint(drawP.X, drawP.Y);
			this.DrawPoint(p);
			_drawPoints.Add(p);
			_beginPoint = p;

			base.OnAppendPoint(point, isLastPoint);
		}

		/// <inheritdoc />
		[Pure]
		public override Paint.Framework.Element AsStatic()
		{
			var topLeft = this.GetTopLeftPoint();
			// Stamp centres are shifted by topLeft so the stroke's coordinates start at the ink's
			// Location; pressure factors are kept.
			var inkStroke = new ImageStroke(new StylusPointCollection(this._drawPoints.Select(point => new StylusPoint(point.X - topLeft.X, point.Y - topLeft.Y, point.PressureFactor))), this._inkImage, _bitmapScale)
			{
				StrokePointDetailsList = this.StrokePointDetailsList,
			};
			return new ImageInk(inkStroke)
			{
				Location = topLeft
			};
		}

		/// <summary>
		/// 获取左上角的绘制开始点
		/// </summary>
		private Point GetTopLeftPoint()
		{
			Rect strokeBounds = Rect.Empty;
			this._drawPoints.ForEach(x => strokeBounds.Union(x.ToPoint()));
			// The union of stamp centres is grown by half the image size on every side, giving the
			// box the images cover before it is snapped.
			var rect = strokeBounds.Expand(_strokeWidth / 2, _strokeHeight / 2, _strokeWidth / 2, _strokeHeight / 2);
			return this.SnapsToDevicePixel(rect.TopLeft);
		}

		/// <summary>
		/// 绘制当前点
		/// </summary>
		/// <param name="point">当前路径点</param>
		private void DrawPoint(StylusPoint point)
		{
			var visual = new DrawingVisual();

			using (var dc = visual.RenderOpen())
			{
				Rect rect = new Rect(point.X - _strokeWidth / 2, point.Y - _strokeHeight / 2, _strokeWidth, _strokeHeight);
				dc.DrawImage(_inkImage, rect);
			}

			AddVisual(visual);
		}

		/// <summary>
		/// 计算需要绘制的点，防止把图片拉的太长
		/// </summary>
		/// <remarks>为什么需要这么处理，是因为图片本来就需要设定宽高，按照默认宽高，肯定会拉的很长，对于画笔而言，特殊情况不可取</remarks>
		/// <param name="point">点集</param>
		private StylusPoint? CalculateDrawPoint(StylusPoint point)
		{
			// Points was just appended to, so a count below 2 means this is the stroke's first
			// point, which is stamped where it falls.
			if (this.Points.Count < 2)
			{
				return point;
			}

			var selfRect = GetSelfCentreRect(_beginPoint, _strokeWidth, _strokeHeight);
			var intersectPoint = LineSegmentInterscetsWithRect(new LineSegment(_beginPoint.ToPoint(), point.ToPoint()), selfRect);
			// No crossing of the footprint border means the pointer is still over the last stamp.
			if (!intersectPoint.HasValue)
			{
				return null;
			}

			return VectorPointTo(_beginPoint.ToPoint(), intersectPoint.Value, Math.Max(_strokeWidth, _strokeHeight));
		}

		/// <summary>
		/// 获取用于绘制的左上角的开始点
		/// </summary>
		/// <param name="point">当前鼠标位置点</param>
		/// <returns>绘制的左上角的点的顶点坐标</returns>
		private Point GetTopLeftPoint(Point point)
		{
			// The point is shifted by half the stroke width, snapped and shifted back, so the
			// result is still a centre point.
			Vector offset = new Vector(_strokeWidth / 2, _strokeWidth / 2);
			Point p = point - offset;
			return this.SnapsToDevicePixel(p) + offset;
		}

		private Point SnapsToDevicePixel(Point point)
		{
			var p1 = base.AdornedElement.PointToScreen(point);//先转换，是为了保证在缩放屏幕时配合SnapsToDevicePixel 可以更好的贴屏幕边界
			var p2 = base.AdornedElement.PointFromScreen(p1);
			return p2;
		}

		#region 辅助方法
		/// <summary>
		/// 计算向量指定方向指定长度的坐标。
		/// </summary>
		/// <param name="a">向量起始坐标</param>
		/// <param name="b">向量结束坐标</param>
		/// <param name="len">长度</param>
		/// <remarks>注意这里计算点的时候，是目标点在和既定点连线出来在既定点落点，超出线段范围了之后，其点位置在线段内，偏移长度不变</remarks>
		static StylusPoint VectorPointTo(Point a, Point b, double len)
		{
			// With vector = a − b and d its length, if 2d exceeds len the result lies len from a
			// toward b; otherwise it is 2b − a. For a 20 by 20 image centred at a = (0,0), the
			// right-edge crossing (10,0) gives 2d = 20, which is not above 20, so the result is
			// (20,0). The corner crossing (10,10) gives 2d ≈ 28.3, so the result is about
			// (14.14,14.14).
			var vector = Point.Subtract(a, b);
			Point destPoint;
			if (vector.Length * 2 > len) //如果长度大于规定长度
			{
				vector.Normalize(); // 向量变单位向量,即x和y缩小到0到1
				vector = Vector.Multiply(vector, len); // 向量乘以规定长度
				destPoint = Point.Subtract(a, vector); // 获取目标点
			}
			else
			{
				destPoint = Point.Subtract(b, vector);
			}
			return new StylusPoint(destPoint.X, destPoint.Y);
		}

		/// <summary>
		/// 获取一个以当前点为中心的矩形
		/// </summary>
		/// <param name="point">中心点</param>
		/// <param name="width">矩形宽度</param>
		/// <param name="height">矩形高度</param>
		/// <returns></returns>
		private static Rect GetSelfCentreRect(StylusPoint point, double width, double height)
		{
			return new Rect(point.X - width / 2, point.Y - height / 2, width, height);
		}

		/// <summary>
		/// 判断线段是否和矩形相交
		/// </summary>
		/// <param name="s">线段</param>
		/// <param name="rect">矩形</param>
		/// <returns>相交返回交点，否则返回null</returns>
		private static Point? LineSegmentInterscetsWithRect(LineSegment s, Rect rect)
		{
			if (!s.IsValid)
			{
				return null;
			}

			var ss = new List<LineSegment>
			{
				new LineSegment(rect.TopRight, rect.BottomRight),
				new LineSegment(rect.BottomRight, rect.BottomLeft),
				new LineSegment(rect.TopLeft, rect.TopRight),
				new LineSegment(rect.BottomLeft, rect.TopLeft)
			};

			// Edges are tried right, bottom, top, left, and the first crossing found is returned.
			foreach (var lineSegment in ss)
			{
				var intersectPoint = LineSegment.Intersect(lineSegment, s);
				if (intersectPoint.HasValue)
				{
					return intersectPoint;
				}
			}
			return null;
		}
		#endregion
	}
}
