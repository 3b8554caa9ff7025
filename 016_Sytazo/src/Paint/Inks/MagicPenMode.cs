/*
 * Magic-pen mode builds an ImageDynamicInk for image ink, or else a RoadDynamicInk over a railway,
 * river or great-wall stroke, each with a fresh id. Finished inks become static inks that are
 * added to the slide and recorded as an adding operation.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using System;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// MagicPenMode
	/// </summary>
	public class MagicPenMode : PenMode
	{
		/// <summary>
		/// MagicPenMode
		/// </summary>
		public MagicPenMode() { }

		protected MagicPenMode(ModeSettings modeSettings) : base(modeSettings)
		{
		}

		/// <inheritdoc />
		protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
		{
			// RiverStroke.IsDirectionInit is static, so it is cleared before a river ink is made
			// static and again when one is created.
			if (dynamicInk is RoadDynamicInk roadDynamicInk && roadDynamicInk.StrokeType == InkType.River)
			{
				RiverStroke.IsDirectionInit = false;
			}
			var ink = dynamicInk.AsStatic();
			// No blank check is made here; inks created by CreateDynamicInkBySetting always carry
			// a GUID id in format "N", which is 32 hex digits with no hyphens.
			ink.SetId(dynamicInk.InkId);

			this.CurrentSlide.Add(ink);
			InsertAddingOperation(ink);
		}

		/// <inheritdoc />
		protected override DynamicInk CreateDynamicInk()
		{
			var settings = this.CurrentSlide.GetSettings<InkBoardSettings>();
			return CreateDynamicInkBySetting(settings);
		}

		/// <summary>
		/// 根据墨水默认配置创建一条DynamicInk
		/// </summary>
		protected DynamicInk CreateDynamicInkBySetting(InkBoardSettings settings)
		{
			double scale = settings.InkScale;
			if (settings.InkType == InkType.Image)
			{
				return new ImageDynamicInk(this.CurrentSlide, settings, scale)
				{
					InkId = Guid.NewGuid().ToString("N")
				};
			}
			// Any ink type other than Image, Railway and River falls back to GreatwallStroke, and
			// MagicStrokeInfo throws if the scale is not positive.
			MagicStrokeInfo info = settings.InkType switch
			{
				InkType.Railway => new MagicStrokeInfo(settings.InkType, typeof(RailwayStroke), scale),
				InkType.River => new MagicStrokeInfo(settings.InkType, typeof(RiverStroke), scale), //河流需要特别处理，因为它的初始。方向是不固定的，需要动态的绘制
				_ => new MagicStrokeInfo(settings.InkType, typeof(GreatwallStroke), scale),
			};

			if (info.StrokeType == InkType.River)
			{
				RiverStroke.IsDirectionInit = false;
			}

			var dynamicInk = new RoadDynamicInk(this.CurrentSlide, settings, info)
			{
				InkId = Guid.NewGuid().ToString("N")
			};
			return dynamicInk;
		}
	}
}
