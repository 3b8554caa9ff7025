/*
 * Scales pen-tip pressure by ten levels, where level index i multiplies the original pressure by
 * (i + 1) / 10, and converts a scaled pressure back again.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes; 

/// <summary>
/// 目前（2024.3.18）标准规定粗笔锋有 10 档。
/// </summary>
public class StandardDynamicInkTipPressureFactorProvider : IArtDynamicInkTipPressureFactorProvider {
  public int TipPressureCount => 10;

  /// <summary>
  /// For index &gt; 0 this is level i over level i − 1, e.g. index 3 gives 4 / 3; index 0 returns
  /// 0.1.
  /// </summary>
  public float GetMultiplicationFactor(int index) {
    var base1 = 1.0f / TipPressureCount;
    if (index == 0) return base1;
    return (index + 1f) / index;
  }

  public float GetPressureFactor(int index, float originPressureFactor) {
    var base1 = 1.0f / TipPressureCount;
    // Index 4 gives n = 0.5, so an origin pressure of 0.8 becomes 0.4.
    var n = (index + 1f) * base1;
    return originPressureFactor * n;
  }

  public float GetOriginFactor(int index, float currentPressureFactor) {
    var base1 = 1.0f / TipPressureCount;
    var n = (index + 1f) * base1;
    // Undoes GetPressureFactor for the same index: 0.4 / 0.5 returns 0.8.
    return currentPressureFactor / n;
  }
}
