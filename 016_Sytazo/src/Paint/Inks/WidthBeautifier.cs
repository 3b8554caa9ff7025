/*
 * Turns a stream of down, move and up pointer events into a variable-width ink outline, keeping
 * one WidthBeautifierUnit per stroke id. Each unit drops points that are too close or too quick
 * and derives a width from a smoothed speed, so faster means thinner. It then Bezier-interpolates
 * the raw points and feeds them to PolygonGenerator, whose merged polygon builds up across calls.
 * Moves and ups for unknown ids return empty arrays.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// 入墨线宽度美化器
	/// </summary>
	class WidthBeautifier
	{
		/// <summary>
		/// 在完成添加一个点后，会触发返回 退墨的所有点
		/// </summary>
		/// <param name="thickness"></param>
		/// <param name="inputPoint">输入的点，不能为空</param>
		/// <param name="pointWithWidth">除入墨的第一个点，生成的墨点</param>
		/// <returns>最外围的并尡迹输出点, 内部点，if hint to redraw mask</returns>
		public (OutPoint[] Outer, OutPoint[] Inner, bool IsRedrawMask) AddPoint(double thickness, InkPoint inputPoint, out PointWithWidth? pointWithWidth)
		{
			switch (inputPoint.Status)
			{
				case PointerStatus.PointerStatusDown:  //墨水按下
					var unit = new WidthBeautifierUnit(inputPoint);
					// TryAdd keeps an existing unit if the stroke id is already present; the
					// returned point wraps the new unit's first raw point.
					_widthBeautifiers.TryAdd(inputPoint.StrokeId, unit);
					pointWithWidth = (new PointWithWidth(unit[0]));
					return (new OutPoint[0], new OutPoint[0], false);
				case PointerStatus.PointerStatusMove:
					if (!(_widthBeautifiers.TryGetValue(inputPoint.StrokeId, out var single))) //不存在,不进行任何处理
					{
						pointWithWidth = null;
						return (new OutPoint[0], new OutPoint[0], false);
					}
					return single.add_point(thickness, inputPoint, out pointWithWidth);
				case PointerStatus.PointerStatusUp:
					// The unit is removed before the final point goes through it, so later events
					// for this id are ignored until a new down.
					if (!(_widthBeautifiers.Remove(inputPoint.StrokeId, out var removed)))
					{
						pointWithWidth = null;
						return (new OutPoint[0], new OutPoint[0], false);
					}
					return removed.add_point(thickness, inputPoint, out pointWithWidth);
				default://枚举值之外，不进行任何处理
					pointWithWidth = null;
					return (new OutPoint[0], new OutPoint[0], false);
			}
		}

		/// <summary>清除美化器的状态，恢复初始状态
		/// </summary>
		public void Clear()
		{
			_widthBeautifiers.Clear();
		}

		private readonly Dictionary<int, WidthBeautifierUnit> _widthBeautifiers = new Dictionary<int, WidthBeautifierUnit>();
		/// <summary>
		/// Each filter's weights sum to 1, so the smoothed speed is a weighted average leaning
		/// heavily on the newest speed.
		/// </summary>
		private static ImmutableArray<double> Filter2 { get; } = ImmutableArray.Create(0.15, 0.85);//最小值，最大值
		private static ImmutableArray<double> Filter3 { get; } = ImmutableArray.Create(0.05, 0.1, 0.85);//最小值，中间值，最大值
		private static ImmutableArray<double> Filter4 { get; } = ImmutableArray.Create(0.05, 0.05, 0.1, 0.8);//临近第一个值，临近第二个值，第二个值,第三个值

		class WidthBeautifierUnit
		{
			public WidthBeautifierUnit(InkPoint firstPoint)
			{
				_rawPoints.Add(new BasicPoint(firstPoint, 0, 0));
			}

			public BasicPoint this[int index]
			{
				get => _rawPoints[index];
				set => _rawPoints[index] = value;
			}

			public (OutPoint[] Outer, OutPoint[] Inner, bool IsRedrawMask) add_point(double penWidth, InkPoint inputPoint, out PointWithWidth? lastRawPoint)
			{
				var previousPoint = _rawPoints[_rawPoints.Count - 1];
				lastRawPoint = null;
				var distance = previousPoint.Point.Distance(inputPoint.Point);
				var deltaT = inputPoint.Timestamp - previousPoint.Timestamp;
				// A repeated timestamp borrows the previous interval; if that is 0 too, the point
				// is dropped.
				if (deltaT == 0)//如果是相同点，试图上一个点的DeletaT;
				{
					if (previousPoint.DeltaT != 0)
					{
						deltaT = previousPoint.DeltaT;
					}
					else
					{
						return (new OutPoint[0], new OutPoint[0], false);
					}
				}
				var rawAngle = inputPoint.Point.GetDegreeAngleFrom(previousPoint.Point);

				// 这个是规划好的 入笔和收笔斜率不要弄反了 不要动！！
				var isUp = rawAngle > -155 && rawAngle < -35;
				// A tail is only an up point whose angle from the previous point lies strictly
				// between -155 and -35 degrees; it skips speed smoothing and uses the steeper tail
				// width curve.
				var shouldFormatTail = inputPoint.Status == PointerStatus.PointerStatusUp && isUp;//快速上滑时，由于密度过高，在up时给弹起来了，不管怎么处理弹起来的效果都很差，需要特殊处理一下
				// Points closer than 2 or sooner than 9 timestamp units are dropped, except a tail
				// point, which instead reuses the previous interval.
				if (distance < 2 || deltaT < 9)
				{
					if (!shouldFormatTail)
					{
						return (new OutPoint[0], new OutPoint[0], false);
					}

					deltaT = previousPoint.DeltaT;
				}

				var space = distance / deltaT;
				var smoothSpeed = shouldFormatTail ? space : get_smooth_speed(space);

				var width = get_raw_width(smoothSpeed, penWidth, isTail: shouldFormatTail);
				_rawPoints.Add(new BasicPoint(inputPoint, width, deltaT, smoothSpeed));
				lastRawPoint = (new PointWithWidth(_rawPoints[_rawPoints.Count - 1]));

				if (_rawPoints.Count > 2)
				{
					var withWidthPoints = _rawPoints.Select(x => new PointWithWidth(x)).ToList();
					// Interpolation runs over all raw points on each call, continuing from the
					// last width point of the previous call.
					var allPoints = BezierPointInterpolation.bezier_interpolation(shouldFormatTail, withWidthPoints, _lastWidthPoints);
					_lastWidthPoints = allPoints[allPoints.Count - 1];
					var outer = PolygonGenerator.get_stroke_polygon(allPoints, ref _bigPolygon, out var isRedrawMask);
					return (format_output(outer, inputPoint.StrokeId), format_output(_bigPolygon.WholePoly, inputPoint.StrokeId), isRedrawMask);
				}
				else if (_rawPoints.Count == 2)
				{
					var second = _rawPoints[1];
					// With exactly two raw points, the first copies the second's interval, speed
					// and width, so the stroke does not start from the seed values.
					_rawPoints[0] = _rawPoints[0] with { DeltaT = second.DeltaT, SmoothSpeed = second.SmoothSpeed, Width = second.Width };
				}

				return (new OutPoint[0], new OutPoint[0], false);
			}

			private PointWithWidth _lastWidthPoints;
			private readonly List<BasicPoint> _rawPoints = new List<BasicPoint>();
			private PolygonGenerator.MergePoly _bigPolygon = new PolygonGenerator.MergePoly();

			private double get_smooth_speed(double newSpeed)
			{
				if (newSpeed < 0)
				{
					throw new ArgumentOutOfRangeException(nameof(newSpeed));
				}

				// The filter is chosen by how many raw points are already stored: one uses
				// Filter2, two use Filter3, and more use Filter4 over the last three. For
				// instance, earlier smoothed speeds 1, 1, 1 and a new speed 2 give 0.05 + 0.05 +
				// 0.1 + 1.6 = 1.8.
				var newSmoothSpeed = _rawPoints.Count switch
				{
					1 => Filter2[0] * _rawPoints[0].SmoothSpeed + Filter2[1] * newSpeed,
					2 => Filter3[0] * _rawPoints[0].SmoothSpeed
					+ Filter3[1] * _rawPoints[1].SmoothSpeed
					+ Filter3[2] * newSpeed,
					> 2 => Filter4[0] * _rawPoints[^3].SmoothSpeed
					+ Filter4[1] * _rawPoints[^2].SmoothSpeed
					+ Filter4[2] * _rawPoints[^1].SmoothSpeed
					+ Filter4[3] * newSpeed,
					_ => throw new ArgumentOutOfRangeException()
				};
				return newSmoothSpeed;
			}

		}

		/// <summary>
		/// 原始入墨宽度.
		/// </summary>
		/// <param name="newSmoothSpeed"></param>
		/// <param name="maxWidth">最大宽度</param>
		/// <returns></returns>
		static double get_raw_width(double newSmoothSpeed, double maxWidth, bool isTail)
		{
			if (newSmoothSpeed < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(newSmoothSpeed));
			}
			// Normal points keep at least 5% of the pen width; with width 10 and speed 0.5 this is
			// 10 × e^-0.9 ≈ 4.07. Tail points use a steeper curve with no floor, so the same input
			// gives 10 × e^-1.9 ≈ 1.50.
			return isTail ? maxWidth * Math.Exp(-3.8 * newSmoothSpeed) : maxWidth * Math.Max(Math.Exp(-1.8 * newSmoothSpeed), 0.05);
		}

		static OutPoint[] format_output(List<Point> capPoints, int strokeId)
		{
			var res = new OutPoint[capPoints.Count];
			for (int i = 0; i < capPoints.Count; i++)
			{
				res[i] = new OutPoint
				{
					Point = capPoints[i],
					InkId = strokeId,
					Width = default,
				};
			}
			return res;
		}
	}

}
