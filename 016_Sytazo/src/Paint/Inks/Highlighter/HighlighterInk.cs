/*
 * Shows a highlighter stroke as an element whose child renderer fills the stroke geometry at a set
 * opacity with a brush from the stroke colour. The factory moves a slide stroke so that its bounds
 * start at the origin, and records the old top-left corner as the element's Location. Setting
 * InnerStroke rebuilds the renderer from the new stroke. The save-info pair stores points, width,
 * colour, opacity and clip as path markup, and restores the ink from them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks.Highlighter;

/// <summary>
/// 蒙层荧光笔。
/// </summary>
[Transform((PermittedTransforms)TransformAttribute.All)]
public class HighlighterInk : Element, IInk, ISavable<HighlighterInkSaveInfo>, IPermittedTransform {
  /// <summary>
  /// Runs the protected constructor first, so the name and erasability are set before the stroke
  /// builds the renderer.
  /// </summary>
  public HighlighterInk(Stroke innerStroke) : this() {
    InnerStroke = innerStroke;
  }

  /// <summary>
  /// Starts at 0.3; SetSaveInfo keeps this value when the saved opacity is not positive.
  /// </summary>
  private double _highlighterOpacity = 0.3;

  [UsedImplicitly]
  protected HighlighterInk() {
    Name = "荧光笔";
    IsErasable = true;
  }

  public double HighlighterOpacity {
    get => _highlighterOpacity;
    set {
      // Raises no change event when the value is unchanged.
      if (value.Equals(_highlighterOpacity)) return;
      _highlighterOpacity = value;
      OnPropertyChanged(nameof(HighlighterOpacity));
    }
  }

  public Stroke InnerStroke {
    get => _innerStroke;
    protected set {
      _innerStroke = value;
      // The renderer takes the stroke geometry once, at construction, so changes take effect only
      // by assigning a new stroke here.
      Children.Clear();
      Children.Add(new HighlighterInkRenderer(this));
    }
  }

  public Brush Foreground {
    get {
      // Built lazily from the stroke colour and frozen; setting Foreground to null makes the next
      // read rebuild it from the current stroke.
      if (null == _foreground && null != InnerStroke) {
        _foreground = new SolidColorBrush(InnerStroke.DrawingAttributes.Color);
        _foreground.Freeze();
      }

      return _foreground;
    }
    // Replaces the lazily built brush and redraws.
    set {
      _foreground = value;
      InvalidateVisual();
    }
  }

  public static HighlighterInk CreateHighlighterInkFromSlideStroke(Stroke stroke) {
    // Stroke.GetBounds includes the drawn width, so Location is the painted top-left corner, not
    // the first point.
    var bounds = stroke.GetBounds();
    var location = bounds.Location;
    // With bounds at (100, 50), a point at (120, 70) becomes (20, 20), while pressure and drawing
    // attributes are kept.
    stroke = new CombinedStroke(new StylusPointCollection(stroke.StylusPoints.Select(temp =>
        new StylusPoint(temp.X - location.X, temp.Y - location.Y, temp.PressureFactor))),
      stroke.DrawingAttributes);
    // Recomputed after the shift so the clip rectangle covers the moved stroke in local
    // coordinates.
    bounds = stroke.GetBounds();
    var pathGeometry = PathGeometry.CreateFromGeometry(new RectangleGeometry(bounds));
    return new HighlighterInk(stroke) {
      ClipGeometry = pathGeometry,
      Location = location
    };
  }

  public HighlighterInkSaveInfo GetSaveInfo() {
    Stroke innerStroke = InnerStroke;
    // A null clip is saved as empty geometry; flattening turns curves into line segments, and the
    // invariant culture keeps the markup readable by Geometry.Parse.
    HighlighterInkSaveInfo saveInfo = new() {
      Points = innerStroke.StylusPoints,
      Thickness = innerStroke.DrawingAttributes.Width,
      Foreground = innerStroke.DrawingAttributes.Color,
      HighlighterOpacity = HighlighterOpacity,
      ClipGeometry = (ClipGeometry ?? Geometry.Empty).GetFlattenedPathGeometry().ToString(CultureInfo.InvariantCulture)
    };
    // Tags the save data with the "HighlighterInk" type name.
    saveInfo.SetType(HighlighterInkType);
    return saveInfo;
  }

  /// <summary>
  /// Rebuilds the stroke with a round tip whose width and height both equal the saved thickness.
  /// </summary>
  public void SetSaveInfo(HighlighterInkSaveInfo saveInfo) {
    CombinedStroke stroke = new(saveInfo.Points, new DrawingAttributes {
      Width = saveInfo.Thickness,
      Height = saveInfo.Thickness,
      Color = saveInfo.Foreground
    });
    if (saveInfo.HighlighterOpacity > 0) HighlighterOpacity = saveInfo.HighlighterOpacity;
    // Assigning the stroke also rebuilds the renderer child.
    InnerStroke = stroke;
    // Parses the path markup that GetSaveInfo wrote.
    ClipGeometry = PathGeometry.CreateFromGeometry(Geometry.Parse(saveInfo.ClipGeometry));
  }

  private Brush _foreground;

  private Stroke _innerStroke;

  /// <summary>
  /// Type tag written into save data by GetSaveInfo.
  /// </summary>
  private const string HighlighterInkType = "HighlighterInk";

  #region IPermittedTransform compiler dark magic

  /// <summary>
  /// Reports the same all-transforms value as the class attribute.
  /// </summary>
  PermittedTransforms IPermittedTransform.PermittedTransform => (PermittedTransforms)TransformAttribute.All;

  #endregion

  /// <summary>
  /// Child element that draws the parent's stroke; it is replaced each time the parent's
  /// InnerStroke changes.
  /// </summary>
  private class HighlighterInkRenderer : FrameworkElement {
    private readonly HighlighterInk _highlighterInk;

    public HighlighterInkRenderer(HighlighterInk highlighterInk) {
      _highlighterInk = highlighterInk;
      // Captured once, so later changes to the parent's stroke do not reach an existing renderer.
      Stroke = _highlighterInk.InnerStroke.GetGeometry();
    }

    private Geometry Stroke { get; }

    protected override void OnRender(DrawingContext drawingContext) {
      // Opacity is pushed around the fill and popped afterwards, so it applies only to this
      // geometry.
      drawingContext.PushOpacity(_highlighterInk.HighlighterOpacity);
      drawingContext.DrawGeometry(_highlighterInk.Foreground, null, Stroke);
      drawingContext.Pop();
    }

    /// <summary>
    /// Sizes itself to the stroke bounds, whatever space is available.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize) {
      return _highlighterInk.InnerStroke.GetBounds().Size;
    }
  }
}

/// <summary>
/// Save data for highlighter ink; it adds opacity and clip markup to the shared ink fields.
/// </summary>
public class HighlighterInkSaveInfo : InkSaveInfo {
  /// <summary>
  /// Marked IsRuntime in its attribute.
  /// </summary>
  [SaveInfoMember("HighlighterOpacity", Description = "荧光笔透明度", IsRuntime = true)]
  public double HighlighterOpacity { get; set; }

  /// <summary>
  /// 蒙层的裁剪区域（路径标记语法）
  /// </summary>
  [SaveInfoMember("ClipGeometry")]
  public string ClipGeometry { get; set; }
}
