// Stand-in for Sytazo.Paint.Framework.ShadowInfo (the maker's whiteboard framework).
using System;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Drop or surrounding shadow of an element.
    /// </summary>
    public class ShadowInfo
    {
        public bool IsDropShadow { get; set; }

        public double Angle { get; set; }

        public double BlurRadius { get; set; }

        public double Opacity { get; set; } = 1;

        public double ArroundOffset { get; set; }

        public double ArroundOffsetX => ArroundOffset * Math.Cos(Angle * Math.PI / 180);

        public double ArroundOffsetY => ArroundOffset * Math.Sin(Angle * Math.PI / 180);

        public Brush ShadowBrush { get; set; } = Brushes.Black;

        public ShadowSaveInfo GetSaveInfo() => new ShadowSaveInfo
        {
            IsDropShadow = IsDropShadow, Angle = Angle, BlurRadius = BlurRadius, Opacity = Opacity, ArroundOffset = ArroundOffset,
            ShadowBrush = ShadowBrush
        };

        public static ShadowInfo GetShadowInfoFromSaveInfo(ShadowSaveInfo saveInfo) => new ShadowInfo
        {
            IsDropShadow = saveInfo.IsDropShadow, Angle = saveInfo.Angle, BlurRadius = saveInfo.BlurRadius, Opacity = saveInfo.Opacity,
            ArroundOffset = saveInfo.ArroundOffset, ShadowBrush = saveInfo.ShadowBrush ?? Brushes.Black
        };
    }
}
