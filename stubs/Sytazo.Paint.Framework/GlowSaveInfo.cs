// Stand-in for Sytazo.Paint.Framework.GlowSaveInfo (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public class GlowSaveInfo : EffectSaveInfo
    {
        public Color Color { get; set; }

        public double Radius { get; set; }
    }
}
