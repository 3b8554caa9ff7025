using System;

namespace Sytazo.Paint.Inks
{
	/// <summary>
	/// MagicStrokeInfo
	/// </summary>
	public class MagicStrokeInfo
	{
		/// <summary>
		/// MagicStrokeInfo
		/// </summary>
		public MagicStrokeInfo(InkType strokeType, Type type, double scale = 1)
		{
			// A zero or negative scale is rejected here, before any stroke is built.
			if (scale <= 0)
			{
				throw new ArgumentException($"{scale}必须为正");
			}
			StrokeType = strokeType;
			Type = type;
			Scale = scale;
		}

		/// <summary>
		/// 墨水缩放
		/// </summary>
		public double Scale { get; }

		/// <summary>
		/// 墨水几何
		/// </summary>
		public Type Type { get; }

		/// <summary>
		/// 墨水类型
		/// </summary>
		public InkType StrokeType { get; }
	}
}
