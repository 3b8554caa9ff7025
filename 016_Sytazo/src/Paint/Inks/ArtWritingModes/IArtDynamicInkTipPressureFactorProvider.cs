/*
 * Indexed pressure source with TipPressureCount entries; each index has a multiplier and
 * conversions between origin and current pressure factors.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes
{
    public interface IArtDynamicInkTipPressureFactorProvider
    {
        int TipPressureCount { get; }

        float GetMultiplicationFactor(int index);

        /// <param name="originPressureFactor">当前 <see cref="InkTip"/> 的压力值</param>
        float GetPressureFactor(int index, float originPressureFactor);

        float GetOriginFactor(int index, float currentPressureFactor);
    }
}
