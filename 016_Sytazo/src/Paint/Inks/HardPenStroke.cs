/*
 * Holds a finished hard-pen stroke as its points plus one color and one thickness, which is
 * written to both Width and Height. GetSaveInfo and SetSaveInfo convert that state to and from
 * HardPenInkSaveInfo, which stores the thickness once.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// 硬笔的墨迹表述类
	/// </summary>
	public class HardPenStroke : StrokeBase<HardPenInkSaveInfo>
	{
		/// <summary>
		/// Leaves color, size and points at their defaults until SetSaveInfo fills them.
		/// </summary>
		[UsedImplicitly]
		protected HardPenStroke()
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public HardPenStroke(StylusPointCollection stylusPoints, InkBoardSettings state)
			: this(stylusPoints, state.InkColor, state.InkThickness * state.InkScale)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public HardPenStroke(StylusPointCollection stylusPoints, Color strokeColor, double strokeWidth)
			: base(stylusPoints)
		{
			InitStroke(stylusPoints, strokeColor, strokeWidth);
		}

		/// <summary>
		/// The settings constructor passes InkThickness times InkScale, so thickness 2 at scale 1.5
		/// gives a 3 by 3 tip.
		/// </summary>
		private void InitStroke(StylusPointCollection stylusPoints, Color strokeColor, double strokeWidth)
		{
			this.DrawingAttributes.Width = strokeWidth;
			this.DrawingAttributes.Height = strokeWidth;
			this.DrawingAttributes.Color = strokeColor;
			this.StylusPoints = stylusPoints;
		}

		/// <inheritdoc />
		public override HardPenInkSaveInfo GetSaveInfo()
		{
			// Only Width is saved, because InitStroke and SetSaveInfo always set Height to the
			// same value.
			var inkSaveInfo = new HardPenInkSaveInfo
			{
				Thickness = this.DrawingAttributes.Width,
				Foreground = this.DrawingAttributes.Color,
				Points = (Sytazo.Storage.Standard.StylusPointArray)this.StylusPoints
			};
			return inkSaveInfo;
		}

		/// <inheritdoc />
		public override void SetSaveInfo(HardPenInkSaveInfo saveInfo)
		{
			this.DrawingAttributes.Width = saveInfo.Thickness;
			this.DrawingAttributes.Height = saveInfo.Thickness;
			this.DrawingAttributes.Color = saveInfo.Foreground;
			this.StylusPoints = saveInfo.Points;
		}

		/// <summary>
		/// Fills a square of side size centred on the point, with no outline; size 4 at (10,10)
		/// covers (8,8) to (12,12).
		/// </summary>
		private void DrawMark(DrawingContext drawingContext, StylusPoint point, Color color, double size)
		{
			var offset = new Vector(size / 2, size / 2);
			var center = point.ToPoint();

			var brush = new SolidColorBrush(color);
			drawingContext.DrawRectangle(brush, null, new Rect(center - offset, center + offset));
		}
	}
}
