/*
 * Supplies pressure factors that leave pressure unchanged: TipPressureCount is 0 and every
 * multiplication factor is 1, so both conversions return their input.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes;

internal class
  DefaultDynamicInkTipPressureFactorProvider : IArtDynamicInkTipPressureFactorProvider {
  public int TipPressureCount => 0;

  public float GetMultiplicationFactor(int index) {
    return 1.0f;
  }

  public float GetPressureFactor(int index, float originPressureFactor) {
    return originPressureFactor * GetMultiplicationFactor(index);
  }

  /// <summary>
  /// Inverts GetPressureFactor by dividing by the same factor; with a factor of 1, 0.7 maps back to
  /// 0.7.
  /// </summary>
  public float GetOriginFactor(int index, float currentPressureFactor) {
    return currentPressureFactor / GetMultiplicationFactor(index);
  }
}
