// Stand-in for Sytazo.Paint.Framework.ReflectionSaveInfo (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public class ReflectionSaveInfo : EffectSaveInfo
    {
        public double Opacity { get; set; }

        public double Offset { get; set; }

        public double Size { get; set; }
    }
}
