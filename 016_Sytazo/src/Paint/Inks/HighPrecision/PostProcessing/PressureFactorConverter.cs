using Sytazo.Paint.Inks.HighPrecision.Inking;

namespace Sytazo.Paint.Inks.HighPrecision.PostProcessing
{
    /// <summary>
    /// 书写时对压感的换算；默认不改变压感
    /// </summary>
    public class PressureFactorConverter : IDynamicPressureFactorConverter
    {
        public virtual float ConvertPressureFactor(float originPressureFactor) => originPressureFactor;
    }
}
