// Stand-in for Sytazo.Paint.Framework.ShadowSaveInfo (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public class ShadowSaveInfo : EffectSaveInfo
    {
        public bool IsDropShadow { get; set; }

        public double Angle { get; set; }

        public double BlurRadius { get; set; }

        public double Opacity { get; set; }

        public double ArroundOffset { get; set; }

        public Brush? ShadowBrush { get; set; }
    }
}
