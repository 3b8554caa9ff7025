// Stand-in for Sytazo.Paint.Framework.GlowInfo (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Outer glow of an element.
    /// </summary>
    public class GlowInfo
    {
        public Color Color { get; set; }

        public double Radius { get; set; }

        public GlowSaveInfo GetSaveInfo() => new GlowSaveInfo { Color = Color, Radius = Radius };

        public static GlowInfo GetGlowInfoFromSaveInfo(GlowSaveInfo saveInfo) => new GlowInfo { Color = saveInfo.Color, Radius = saveInfo.Radius };
    }
}
