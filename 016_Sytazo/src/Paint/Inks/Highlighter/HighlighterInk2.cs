/*
 * Shows a highlighter stroke as a path geometry with an attached MatrixTransform. Moving, resizing
 * or rotating changes that matrix instead of the points. A rectangular clip has its own transform,
 * set from the stroke matrix times an inverse matrix that holds the identity, so the clip follows
 * the stroke. Bounds, Location, Size and Rotation all go through UpdateBounds, which composes a
 * delta matrix into Transform. Rendering outlines the bounds, the transformed stroke bounds and
 * the clip, fills the erased region, then draws the stroke at the highlighter opacity. Save data
 * holds points, width, colour and opacity, tagged with the HighlighterInk type name.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Inks.Highlighter;

/// <summary>
/// 蒙层荧光笔。
/// </summary>
[Transform(PermittedTransforms.All)]
[Obsolete("这个类还没完成，现在在克隆移动蒙层橡皮还有坑")]
class HighlighterInk2 : Element, IInk, IEraseSensitive, ITransformedBounds {
  /// <summary>
  /// Set true only by the public constructor.
  /// </summary>
  private bool _init;
  private Rect _bounds;

  /// <summary>
  /// Multiplied after each new Transform to give the clip matrix; it stays the identity copied in
  /// the constructor.
  /// </summary>
  private Matrix ClipGeometryInvertMatrix { get; set; } = Matrix.Identity;

  private double _highlighterOpacity = 0.3;

  private double _rotation;

  [UsedImplicitly]
  protected HighlighterInk2() {
    Name = "荧光笔";
    IsErasable = true;
  }

  /// <summary>
  /// Builds the stroke geometry once, with the matrix transform attached, so later moves change
  /// only the matrix.
  /// </summary>
  public HighlighterInk2(Stroke stroke) : this() {
    _init = true;
    var strokeGeometry = stroke.GetGeometry();
    SolidColorBrush foreground = new(stroke.DrawingAttributes.Color);
    _innerStroke = stroke;
    if (foreground.CanFreeze) foreground.Freeze();
    Foreground = foreground;
    _bounds = strokeGeometry.Bounds;
    // Starts from the geometry's own transform value.
    MatrixTransform = new MatrixTransform {
      Matrix = strokeGeometry.Transform.Value
    };
    // A path geometry copy takes the shared MatrixTransform, so setting MatrixTransform.Matrix
    // moves the drawn stroke.
    var stroke1 = PathGeometry.CreateFromGeometry(strokeGeometry);
    Stroke = stroke1;
    Stroke.Transform = MatrixTransform;
    // The clip starts as the untransformed stroke bounds.
    _clipGeometry = PathGeometry.CreateFromGeometry(new RectangleGeometry(_bounds));
    // In WPF a default Matrix is the identity, so the clip transform and its inverse copy both
    // start as the identity.
    var matrix = new Matrix();
    ClipGeometryMatrixTransform = new MatrixTransform {
      Matrix = matrix
    };
    ClipGeometryInvertMatrix = new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX,
      matrix.OffsetY);
    _clipGeometry.Transform = ClipGeometryMatrixTransform;
  }

  private MatrixTransform ClipGeometryMatrixTransform { get; set; }

  /// <summary>
  /// Setting Bounds moves and scales the stroke through UpdateBounds, not by editing points.
  /// </summary>
  public override Rect Bounds {
    get => _bounds;
    set => UpdateBounds(value);
  }

  /// <summary>
  /// Always reads (0, 0); a set keeps the current size and moves the bounds to the given point.
  /// </summary>
  public override Point Location {
    get => new(0, 0);
    set => UpdateBounds(new Rect(value, Size));
  }

  /// <summary>
  /// Before assigning, UpdateBounds reads the old _rotation to find the delta: going from 30 to 45
  /// rotates by 15 degrees about the bounds centre.
  /// </summary>
  public override double Rotation {
    get => _rotation;
    set {
      UpdateBounds(Bounds, value);
      _rotation = value;
    }
  }

  /// <summary>
  /// With no MatrixTransform yet, the first set only creates one and leaves the clip transform
  /// untouched.
  /// </summary>
  public override Matrix Transform {
    get => MatrixTransform.Matrix;
    set {
      if (null == MatrixTransform) {
        MatrixTransform = new MatrixTransform(value);
        return;
      }

      // Skips identical matrices, so repeated sets cause no work.
      if (Equals(MatrixTransform.Matrix, value)) return;
      // The clip matrix is the new matrix times the identity inverse, so the clip gets the same
      // transform as the stroke.
      if (null != ClipGeometryMatrixTransform)
        ClipGeometryMatrixTransform.Matrix = value * ClipGeometryInvertMatrix;
      MatrixTransform.Matrix = value;
    }
  }

  /// <summary>
  /// Location reads (0, 0), so a new size yields a rectangle anchored at the origin.
  /// </summary>
  protected override Size Size {
    get => _bounds.Size;
    set => UpdateBounds(new Rect(Location, value));
  }

  /// <summary>
  /// Turns a bounds change, and an optional new rotation, into a matrix composed onto Transform,
  /// then stores the bounds and raises OnBoundsChanged.
  /// </summary>
  private void UpdateBounds(Rect newBounds, double? rotation = null) {
    var oldBounds = _bounds;
    if (null != MatrixTransform) {
      // The delta between the rectangles comes from MathMatrix.GetDeltaTransform; the rotation is
      // then applied about the new bounds' centre.
      var matrix = MathMatrix.GetDeltaTransform(newBounds, oldBounds);
      if (rotation is not null) {
        var center = Geometry2D.Center(newBounds);
        var angle = (double)rotation - _rotation;
        matrix.RotateAt(angle, center.X, center.Y);
      }

      // Goes through the Transform setter, so the clip matrix is updated with the stroke matrix.
      Transform *= matrix;
    } else {
      // With no transform yet, the matrix starts as a translation to the new top-left corner.
      Matrix matrix = new();
      matrix.Translate(newBounds.X, newBounds.Y);
      if (rotation is not null) {
        var center = Geometry2D.Center(newBounds);
        var angle = (double)rotation - _rotation;
        matrix.RotateAt(angle, center.X, center.Y);
      }

      MatrixTransform = new MatrixTransform(matrix);
    }


    // Stored after the matrix update, because the delta is computed from the old bounds.
    _bounds = newBounds;
    OnBoundsChanged(oldBounds, newBounds);
    InvalidateVisual();
  }

  private Stroke _innerStroke;

  public Geometry Stroke {
    get => _stroke;
    private set {
      _stroke = value;
      InvalidateVisual();
    }
  }

  public override Geometry DefineOutline(IOutlineDefinetionContext context) => Stroke;

  /// <summary>
  /// Geometry.Bounds includes the attached transform, so this gives the stroke bounds after moves
  /// and rotation.
  /// </summary>
  public Rect TransformedBounds => Stroke.Bounds;

  private Geometry _clipGeometry;

  /// <summary>
  /// The same reference returns early.
  /// </summary>
  public override Geometry ClipGeometry {
    get => _clipGeometry;
    set {
      if (value == _clipGeometry) return;
      // On the first assignment, the clip transform adopts the value's own transform matrix, if it
      // has one.
      if (null == _clipGeometry) {
        var clipGeometryTransform = value.Transform;
        if (null != clipGeometryTransform)
          ClipGeometryMatrixTransform = new MatrixTransform(clipGeometryTransform.Value);
      } else {
        // Later assignments reset the shared clip transform to the identity and attach it to the
        // new geometry.
        ClipGeometryMatrixTransform.Matrix = new Matrix();
        value.Transform = ClipGeometryMatrixTransform;
      }

      _clipGeometry = value;
      InvalidateVisual();
    }
  }

  private MatrixTransform MatrixTransform { get; set; }

  private Brush _foreground;

  private Geometry _stroke;

  /// <summary>
  /// 墨迹颜色
  /// </summary>
  public Brush Foreground {
    get => _foreground;

    set {
      _foreground = value;
      InvalidateVisual();
    }
  }

  /// <summary>
  /// Draws outlines of the logical bounds, the transformed stroke bounds and the clip, fills the
  /// erased region, and only then the highlighter itself.
  /// </summary>
  protected override void OnRender(DrawingContext drawingContext) {
    drawingContext.DrawRectangle(null, new Pen(Brushes.Black, 2), Bounds);
    drawingContext.DrawRectangle(null, new Pen(Brushes.Cornsilk, 6), Stroke.Bounds);
    drawingContext.DrawGeometry(null, new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AADc10BC")!), 1),
      ClipGeometry);
    drawingContext.DrawGeometry(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AA55105C")!), null, _erasedGeometry);
    DrawCore(drawingContext);
  }

  private Geometry _erasedGeometry;

  /// <summary>
  /// Keeps a clone of the erased region so later changes to the caller's geometry do not alter what
  /// OnRender fills.
  /// </summary>
  public override void SetErasedClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null) {
    _erasedGeometry = erasedGeometry.Clone();
    _ = MatrixTransform.Matrix;
    InvalidateVisual();
  }

  void IEraseSensitive.OnErasingCompleted() { }

  void IEraseSensitive.OnErasingStarted() { }

  /// <summary>
  /// Saves under the same type name as HighlighterInk, with the fields of the untransformed inner
  /// stroke.
  /// </summary>
  public HighlighterInkSaveInfo GetSaveInfo() {
    var innerStroke = _innerStroke;
    HighlighterInkSaveInfo saveInfo = new() {
      Points = innerStroke.StylusPoints,
      Thickness = innerStroke.DrawingAttributes.Width,
      Foreground = innerStroke.DrawingAttributes.Color,
      HighlighterOpacity = HighlighterOpacity
    };
    // Uses nameof, so the tag is "HighlighterInk", the same as HighlighterInk's constant.
    saveInfo.SetType(nameof(HighlighterInk));
    return saveInfo;
  }

  /// <summary>
  /// Rebuilds the geometry and brush from saved fields and gives the stroke and clip one fresh
  /// identity transform.
  /// </summary>
  public void SetSaveInfo(HighlighterInkSaveInfo saveInfo) {
    CombinedStroke segment = new(saveInfo.Points, new DrawingAttributes {
      Width = saveInfo.Thickness,
      Height = saveInfo.Thickness,
      Color = saveInfo.Foreground
    });
    if (saveInfo.HighlighterOpacity > 0) HighlighterOpacity = saveInfo.HighlighterOpacity;
    // A plain Stroke built from the same points and attributes is kept for later saves.
    _innerStroke = new Stroke(saveInfo.Points, new DrawingAttributes {
      Width = saveInfo.Thickness,
      Height = saveInfo.Thickness,
      Color = saveInfo.Foreground
    });
    // Geometry comes from the combined-stroke copy, not from _innerStroke.
    var strokeGeometry = segment.GetGeometry();
    var foreground = new SolidColorBrush(saveInfo.Foreground);
    if (foreground.CanFreeze) foreground.Freeze();
    Foreground = foreground;
    _bounds = strokeGeometry.Bounds;
    var stroke = PathGeometry.CreateFromGeometry(strokeGeometry);
    Stroke = stroke;
    // Replaces any earlier matrix with the identity, so a restored ink starts unmoved.
    MatrixTransform = new MatrixTransform();
    Stroke.Transform = MatrixTransform;
    // The clip shares the stroke's transform object, so any later matrix change moves both.
    ClipGeometry.Transform = MatrixTransform;
  }

  public double HighlighterOpacity {
    get => _highlighterOpacity;
    set {
      if (value.Equals(_highlighterOpacity)) return;
      _highlighterOpacity = value;
      OnPropertyChanged(nameof(HighlighterOpacity));
    }
  }

  /// <summary>
  /// The opacity push is balanced by Pop, so it does not leak into later drawing.
  /// </summary>
  protected virtual void DrawCore(DrawingContext drawingContext) {
    drawingContext.PushOpacity(HighlighterOpacity);
    drawingContext.DrawGeometry(Foreground, null, Stroke);
    drawingContext.Pop();
  }
}
