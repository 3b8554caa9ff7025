/*
 * Turns hard-pen input into highlighter ink. Each new dynamic ink gets a fresh ID and the slide's
 * highlighter opacity, and each finished stroke becomes a HighlighterInk that keeps that opacity.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.Highlighter; 

public class HighlighterPenMode : HardPenMode {
  /// <summary>
  /// "N" formats the GUID as 32 hex digits without hyphens; the initializer runs after the
  /// constructor, so the settings opacity overrides the default.
  /// </summary>
  protected override DynamicInk CreateDynamicInk() {
    return new HighlighterSegmentedRenderingDynamicInk(CurrentSlide, InkBoardSettings) {
      InkId = Guid.NewGuid().ToString("N"),
      Opacity = HighlighterWritingModeSettings.HighlighterOpacity
    };
  }

  protected HighlighterWritingModeSettings HighlighterWritingModeSettings { get; private set; }

  /// <summary>
  /// Settings are read before the base switch-on, so CreateDynamicInk finds them set; before any
  /// switch-on the property is null.
  /// </summary>
  protected override void OnSwitchOn() {
    HighlighterWritingModeSettings = CurrentSlide.GetSettings<HighlighterWritingModeSettings>();
    base.OnSwitchOn();
  }

  /// <summary>
  /// 荧光笔动态墨迹。
  /// 使用段呈现模式（每段使用一个线段的轨迹进行呈现）。
  /// </summary>
  protected class HighlighterSegmentedRenderingDynamicInk : HardPenDynamicInk {
    public HighlighterSegmentedRenderingDynamicInk(UIElement adornedElement, InkBoardSettings state) : base(
      adornedElement, state) {
      Opacity = HighlighterWritingModeSettings.DefaultHighlighterOpacity;
    }

    /// <summary>
    /// Moves the stroke to local coordinates through the factory and copies this ink's opacity onto
    /// the result.
    /// </summary>
    protected override Element ToInk(CombinedStroke stroke) {
      var ink = HighlighterInk.CreateHighlighterInkFromSlideStroke(stroke);
      ink.HighlighterOpacity = Opacity;
      return ink;
    }
  }
}
