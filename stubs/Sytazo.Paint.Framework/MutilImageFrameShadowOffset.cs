// Stand-in for Sytazo.Paint.Framework.MutilImageFrameShadowOffset (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Frame offsets that differ by frame width index (1-based); the first is used otherwise.
    /// </summary>
    public class MutilImageFrameShadowOffset : IBoundsOffsetController
    {
        private readonly IList<Thickness> _thicknesses;

        public MutilImageFrameShadowOffset(IList<Thickness> thicknesses) => _thicknesses = thicknesses;

        public Rect Adjust(Rect bounds, object? info)
        {
            var index = info?.GetType().GetProperty("ImageRahmenWidthIndex")?.GetValue(info) is int i && i >= 1 && i <= _thicknesses.Count ? i - 1 : 0;
            return new FrameShadowOffset(_thicknesses[index]).Adjust(bounds, info);
        }
    }
}
