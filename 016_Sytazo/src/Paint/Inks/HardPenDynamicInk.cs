/*
 * Draws a hard-pen stroke live as a chain of segment visuals of up to 20 points each, so only the
 * newest segment grows. The settings constructor gets its drawing attributes from
 * CreateDrawingAttributes.
 */
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// 硬笔的实时墨迹
	/// </summary>
	public class HardPenDynamicInk : SegmentedRenderingDynamicInk
	{
		/// <summary>
		/// 硬笔的实时墨迹
		/// </summary>
		public HardPenDynamicInk(System.Windows.UIElement adornedElement, InkBoardSettings state) : this(adornedElement, CreateDrawingAttributes(state))
		{
		}

		/// <summary>
		/// 硬笔的实时墨迹
		/// </summary>
		public HardPenDynamicInk(System.Windows.UIElement adornedElement, DrawingAttributes drawingAttributes) : base(adornedElement, drawingAttributes)
		{
			this.SegmentPointCount = 20;
		}

		/// <summary>
		/// 添加下一个点
		/// </summary>
		/// <param name="point"></param>
		/// <param name="isLastPoint"></param>
		protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
		{
			// A full segment takes the incoming point as its end and is redrawn before
			// CreateNewVisual. The point is then added again below, so neighbouring segments share
			// it and join without a gap.
			if (this.CurrentStrokeVisual.PointCount == this.SegmentPointCount)
			{
				this.CurrentStrokeVisual.Add(point);
				this.CurrentStrokeVisual.Redraw();
				this.CreateNewVisual();
			}

			this.Points.Add(point);
			this.CurrentStrokeVisual.Add(point);

			if (isLastPoint)
			{
				this.CurrentStrokeVisual.Redraw();
			}

			base.OnAppendPoint(point, isLastPoint);
		}
	}
}
