/*
 * Hard-pen mode draws each stroke live with a HardPenDynamicInk built from the slide's
 * InkBoardSettings, with curve fitting off. It then turns the stroke into a static ink, adds it to
 * the slide and records an adding operation.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// 硬笔模式
	/// </summary>
	public class HardPenMode : PenMode
	{
		/// <inheritdoc />
		protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
		{
			var ink = dynamicInk.AsStatic();
			// A blank InkId leaves the static ink with the id AsStatic gave it.
			if (!String.IsNullOrWhiteSpace(dynamicInk.InkId))
			{
				ink.SetId(dynamicInk.InkId);
			}

			this.CurrentSlide.Add(ink);
			InsertAddingOperation(ink);
		}

		/// <inheritdoc />
		protected override DynamicInk CreateDynamicInk()
		{
			var settings = this.CurrentSlide.GetSettings<InkBoardSettings>();
			var dynamicInk = new HardPenDynamicInk(this.CurrentSlide, settings)
			{
				DrawingAttributes = { FitToCurve = false }
			};
			return dynamicInk;
		}
	}
}
