/*
 * Base for strokes that stamp a repeating pattern along their path. DrawCore walks the stylus
 * points, stops after every StepLength of path length, and passes each stop to the next of the
 * DrawActions in turn. Derived classes supply StepLength, the actions and the pen or brush. The
 * first point only seeds PrePoint and resets the action index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// 魔术笔系列墨水绘制的基类
	/// </summary>
	public abstract class RoadStrokeBase : StrokeBase, IRoadStroke
	{
		#region Fields & Properties
		/// <summary>
		/// Index of the action used next; it is set to 0 when a drawing pass seeds PrePoint and
		/// advances modulo StepAmount.
		/// </summary>
		private int _index;

		protected double Scale { get; set; } = 1;

		protected double RoadHeight { get; set; }
		protected Brush Brush { get; set; }
		protected Pen Pen { get; set; }
		protected Point PrePoint { get; set; }
		public double StepLength { get; protected set; }

		/// <summary>
		/// Is -1 while DrawActions is unset.
		/// </summary>
		public int StepAmount { get => this.DrawActions == null ? -1 : this.DrawActions.Count; }

		public IList<Action<DrawingContext, Point>> DrawActions { get; set; }

		/// <summary>
		/// 初始化绘制特性
		/// </summary>
		protected abstract void InitialDrawBehaviors();
		#endregion

		#region Constructors
		protected RoadStrokeBase([NotNull] StylusPointCollection stylusPoints, double scale) : base(stylusPoints)
		{
			if (scale <= 0)
			{
				throw new ArgumentException($"{scale}必须为正");
			}
			Scale = scale;
		}
		protected RoadStrokeBase([NotNull] StylusPointCollection stylusPoints, [NotNull] DrawingAttributes drawingAttributes) : base(stylusPoints, drawingAttributes)
		{
		}
		#endregion

		protected virtual void InitialDrawingAttributes(Color color, double width)
		{
			this.Brush = new SolidColorBrush(color);
			this.Pen = new Pen(this.Brush, width)
			{
				StartLineCap = PenLineCap.Round,
				EndLineCap = PenLineCap.Round
			};
		}

		/// <summary>
		/// 从 PrePoint 到 point 方向的单位法向量；两点重合时取 (0, 1)
		/// </summary>
		protected Vector GetNormal(Point point)
		{
			var direction = point - PrePoint;
			// The direction is rotated by 90 degrees and normalised; PrePoint (0,0) and point
			// (3,4) give (-0.8, 0.6).
			return direction.Length == 0 ? new Vector(0, 1) : new Vector(-direction.Y, direction.X) / direction.Length;
		}

		#region Common
		/// <summary>
		/// 沿笔迹每隔一个步长画一次图案，第一个点只作为起点
		/// </summary>
		protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
		{
			// Resetting PrePoint to negative infinity makes CheckPoint treat the first point as a
			// seed instead of drawing it.
			PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
			if (StylusPoints.Count == 0)
			{
				return;
			}

			var last = (Point)StylusPoints[0];
			CheckPoint(last);
			double walked = 0;
			for (int i = 1; i < StylusPoints.Count; i++)
			{
				var current = (Point)StylusPoints[i];
				var segment = current - last;
				var length = segment.Length;
				// A step may fall several times inside one segment, and leftover distance carries
				// into the next. With StepLength 10 and points (0,0) then (25,0), stamps go at
				// (10,0) and (20,0), and walked ends at 5.
				while (length > 0 && walked + length >= StepLength)
				{
					var point = last + segment / length * (StepLength - walked);
					if (CheckPoint(point))
					{
						DrawPoint(drawingContext, point);
					}

					segment = current - point;
					length = segment.Length;
					last = point;
					walked = 0;
				}

				walked += length;
				last = current;
			}
		}

		/// <summary>
		/// Returns false for an infinite point and for the first finite point after a reset, which
		/// it stores as PrePoint with the index set to 0.
		/// </summary>
		protected bool CheckPoint(Point point)
		{
			if (point.X.Equals(double.NegativeInfinity) || point.Y.Equals(double.NegativeInfinity))
			{
				return false;
			}
			if (PrePoint.X.Equals(double.NegativeInfinity) || PrePoint.Y.Equals(double.NegativeInfinity))
			{
				PrePoint = point;
				_index = 0;
				return false;
			}
			return true;
		}

		protected void DrawPoint(DrawingContext drawingContext, Point pt)
		{
			if (DrawActions == null)
			{
				throw new InvalidOperationException("必须先设置DrawActions才可以调用");
			}

			// Actions are used round-robin: with three actions, successive stops use actions 0, 1,
			// 2, 0, 1 and so on.
			DrawActions[_index].Invoke(drawingContext, pt);
			EnsureIndex();
		}

		private void EnsureIndex()
		{
			_index++;
			if (_index >= StepAmount)
			{
				_index = 0;
			}
		}
		#endregion
	}
}
