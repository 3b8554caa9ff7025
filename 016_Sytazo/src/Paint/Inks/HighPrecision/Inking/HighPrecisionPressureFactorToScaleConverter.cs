using System;
using Sytazo.Paint.Inks.PointToGeometry;

namespace Sytazo.Paint.Inks.HighPrecision.Inking
{
    /// <summary>
    /// 高精笔的压感到粗细的换算：压感 0.5 为原粗细，变化比普通笔平缓
    /// </summary>
    public class HighPrecisionPressureFactorToScaleConverter : IPressureFactorToScaleConverter
    {
        public float PressureFactorToScalePressureFactor(float stylusPointPressureFactor) =>
            Math.Clamp(0.5f + stylusPointPressureFactor, 0.6f, 1.4f);
    }
}
