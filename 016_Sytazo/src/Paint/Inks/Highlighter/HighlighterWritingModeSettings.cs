/*
 * Per-board highlighter settings: opacity defaults to 0.3 and the width-to-height ratio to 1, and
 * each property raises a change event only when its value actually changes.
 */
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks.Highlighter;

public class HighlighterWritingModeSettings : BoardSettings {
  public double HighlighterOpacity {
    get => _highlighterOpacity;
    set {
      if (value.Equals(_highlighterOpacity)) return;
      _highlighterOpacity = value;
      OnPropertyChanged(nameof(HighlighterOpacity));
    }
  }

  public double WidthHeightRatio {
    get => _widthHeightRatio;
    set {
      if (value.Equals(_widthHeightRatio)) return;
      _widthHeightRatio = value;
      OnPropertyChanged(nameof(WidthHeightRatio));
    }
  }

  private double _widthHeightRatio = 1;

  private double _highlighterOpacity = DefaultHighlighterOpacity;

  /// <summary>
  /// Also used by HighlighterInk as its starting opacity before settings are applied.
  /// </summary>
  public const double DefaultHighlighterOpacity = 0.3;
}
