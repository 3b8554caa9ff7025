/*
 * Hosts a 3D geometry visual of type TGeometry in a viewport inside a 2D element, next to an empty
 * measure frame. The constructor wires the element's size, edge and manipulator properties to the
 * viewport and geometry through two-way bindings, and subscribes to the viewport's expand, fold
 * and manipulation events. Each of those events is handled in a pair: a "before" handler records a
 * camera offset or slide-space centre, and the matching "after" handler moves Location so the
 * shape stays put. Save info is written and read back through GetSaveInfo and SetSaveInfo. Hit
 * testing either claims the whole element while it is selected or tests against the rotated
 * geometry bounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Linq;
using System.Windows.Media.Media3D;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 三维几何图元项。
/// </summary>
/// <typeparam name="TGeometry">几何图元的类型。</typeparam>
/// <typeparam name="TSaveInfo">保存信息的类型。</typeparam>
public abstract class Geometry3DElement<TGeometry, TSaveInfo>
    : Geometry3DElement, Sytazo.Storage.ISavable<TSaveInfo>, Sytazo.Paint.Framework.ISelectionSensitive, IGeometry3DMeasureFrame
    where TGeometry : GeometryVisual3D, new()
    where TSaveInfo : Geometry3DSaveInfo, new()
{
    #region private fields
    /// <summary>
    /// Set only while SetSaveInfo runs; OnThicknessChanged checks it so that restoring a thickness
    /// does not grow the element or move Location a second time.
    /// </summary>
    private bool _isSettingSaveInfo = false;
    /// <summary>
    /// Slide-space position of the manipulator centre captured when a manipulation starts, and read
    /// again when it completes.
    /// </summary>
    private Point _manipulationCenterInSlide;
    /// <summary>
    /// Camera offset recorded before a fold; null means nothing was recorded, so OnFolded leaves
    /// Location unchanged. It is cleared after use.
    /// </summary>
    private Vector? _foldingOffsetInViewport;
    private Point _foldingCenterInSlide;
    /// <summary>
    /// Camera offset recorded before an expand; it is set to null when the element is not loaded,
    /// so an expand before load does not reposition the element.
    /// </summary>
    private Vector? _expandingOffsetInViewport;
    private Point _expandingCenterInSlide;
    /// <summary>
    /// Flipped by Selected and Unselected; when true, the point hit test claims the whole element.
    /// </summary>
    private bool _isSelected;
    #endregion

    #region protected constructors

    /// <summary>
    /// 初始化派生类的新实例。
    /// </summary>
    protected Geometry3DElement()
    {
        // Created first because the viewport constructor takes it, and the bindings below use both
        // objects as sources.
        Geometry3D = new TGeometry();
        Viewport3D = new GeometryViewport3D(Geometry3D);
        MeasureFrame = new ContentControl
        {
            Name = nameof(MeasureFrame),
        };

        // Panel children render in the order they are added, so the measure frame is drawn above
        // the viewport.
        Children.Add(Viewport3D);
        Children.Add(MeasureFrame);

        // Two-way, so the element's Width and Height always mirror the viewport's, whichever side
        // changes.
        SetBinding(WidthProperty, new Binding(nameof(GeometryViewport3D.Width)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
        SetBinding(HeightProperty, new Binding(nameof(GeometryViewport3D.Height)) { Source = Viewport3D, Mode = BindingMode.TwoWay });

        // The element's edge properties are views of the geometry's line brush and thickness, so
        // setting EdgeThickness in SetSaveInfo restyles the lines.
        SetBinding(EdgeBrushProperty, new Binding(nameof(GeometryVisual3D.LineBrush)) { Source = Geometry3D, Mode = BindingMode.TwoWay });
        SetBinding(EdgeThicknessProperty, new Binding(nameof(GeometryVisual3D.LineThickness)) { Source = Geometry3D, Mode = BindingMode.TwoWay });

        // Enabling a manipulation on the element shows the viewport's corresponding manipulator.
        SetBinding(IsRotationManipulateEnabledProperty, new Binding(nameof(Viewport3D.IsRotationManipulatorVisible)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
        SetBinding(IsResizingManipulationEnabledProperty, new Binding(nameof(Viewport3D.IsResizingManipulatorVisible)) { Source = Viewport3D, Mode = BindingMode.TwoWay });

        // Start records the manipulator centre in slide space, and completion moves the element so
        // that point stays fixed.
        Viewport3D.ManipulationStarted += OnManipulationStarted;
        Viewport3D.ManipulationCompleted += OnManipulationCompleted;

        // Expanding and Folding record the camera offset; Expanded and Folded use it to hold the
        // shape's position.
        Viewport3D.Expanding += OnExpanding;
        Viewport3D.Expanded += OnExpanded;
        Viewport3D.Folding += OnFolding;
        Viewport3D.Folded += OnFolded;

        Loaded += OnGeometry3DElementLoaded;
    }
    #endregion

    #region public properties
    /// <summary>
    /// 获取几何图元。
    /// </summary>
    public TGeometry Geometry3D { get; }

    /// <summary>
    /// 获取几何图元。
    /// </summary>
    public override GeometryVisual3D Geometry => Geometry3D;

    /// <summary>
    /// 获取度量外框控件。
    /// </summary>
    public ContentControl MeasureFrame { get; }

    /// <summary>
    /// 获取几何定义。
    /// </summary>
    [Obsolete("已经改名成 DefineOutline。")]
    public override Geometry RigidGeometryDefinition
    {
        get
        {
            // When Geometry is null or not expanding, the base outline is used.
            if (Geometry is not { IsExpanding: true })
            {
                return base.RigidGeometryDefinition;
            }

            // 几何在放大状态时,框选需包含整个图元,不能使用边界几何;
            var linesBoundsGeometry = Geometry.GeometryBuilder.CalculateBoundsGeometry(Geometry.Content);
            // An empty bounds geometry cannot serve as a selection outline, so the method falls
            // back to the base definition.
            if (linesBoundsGeometry.IsEmpty())
            {
                // (上一个逻辑中一般不会)线条为空的时候没有包围点集,应降级;
                return base.RigidGeometryDefinition;
            }

            return linesBoundsGeometry;
        }
    }

    #endregion

    #region protected methods
    /// <summary>
    /// 写入保存信息。
    /// </summary>
    public virtual TSaveInfo GetSaveInfo()
    {
        // The duration is stored as a TimeSpan, surfaces are converted through an explicit cast,
        // and each line-brush entry becomes one EdgeSaveInfo keyed by its group id.
        TSaveInfo saveInfo = new()
        {
            ExpandType = ExpandType,
            ExpandDuration = ExpandDuration.TimeSpan,
            ExpandedViewport = Viewport3D.ExpandedViewport,
            FoldedViewport = Viewport3D.FoldedViewport,

            Size = Geometry3DSize,
            Transform3D = Geometry3D.Transform.Value,

            EdgeThickness = EdgeThickness,
            EdgeBrush = EdgeBrush,

            Surfaces = Geometry3D.SurfaceBrushes.Select(x => (SurfaceSaveInfo)x).ToList(),
            Edges = Geometry.LineBrushes.Select(x => new EdgeSaveInfo { GroupId = x.Key, Stroke = x.Value }).ToList(),
            Visibilies = Geometry3D.GeometryBuilder.DeepCloneVisibiles()
        };

        return saveInfo;
    }

    /// <summary>
    /// 读取保存信息。
    /// </summary>
    public virtual void SetSaveInfo(TSaveInfo saveInfo)
    {
        _isSettingSaveInfo = true;

        ExpandType = saveInfo.ExpandType;
        // A null duration keeps the element's current ExpandDuration.
        if (saveInfo.ExpandDuration is not null)
        {
            ExpandDuration = new Duration((TimeSpan)saveInfo.ExpandDuration);
        }
        // A missing rect becomes the empty default Rect at the origin with zero size.
        Viewport3D.ExpandedViewport = saveInfo.ExpandedViewport ?? default(Rect);
        Viewport3D.FoldedViewport = saveInfo.FoldedViewport ?? default(Rect);

        // Without a saved folded viewport, one is built at the origin from the saved size minus
        // the edge thickness; for example, 120 by 80 with thickness 4 gives Rect(0, 0, 116, 76).
        if (saveInfo.FoldedViewport == null)
        {
            var thickness = saveInfo.EdgeThickness;
            var rect = new Size(saveInfo.Width - thickness,saveInfo.Height - thickness);
            
            Viewport3D.FoldedViewport = new Rect(new Point(), rect);
        }
    
        Geometry3DSize = saveInfo.Size;
        Geometry3D.Transform = new MatrixTransform3D(saveInfo.Transform3D);

        EdgeThickness = saveInfo.EdgeThickness;
        EdgeBrush = saveInfo.EdgeBrush;
        
        // Edges are optional; when null, the geometry keeps its existing LineBrushes.
        Geometry3D.SurfaceBrushes = saveInfo.Surfaces.Select(x => (SurfaceInfo)x).ToList();
        if (saveInfo.Edges is not null)
            Geometry3D.LineBrushes = saveInfo.Edges.ToDictionary(x => x.GroupId, y => (Brush)y.Stroke);

        // Visibilities are applied once loaded, waiting for the Loaded event when needed, and the
        // refresh ignores line visibility so the restored flags are not recomputed straight away.
        if (saveInfo.Visibilies != null && IsLoaded)
        {
            Geometry3D.GeometryBuilder.ApplyVisibiles(saveInfo.Visibilies);
            Geometry3D.ForceToUpdateIgnoringVisibility();
        }
        else if (saveInfo.Visibilies != null)
        {
            var visibilies = saveInfo.Visibilies;
            // Declared as null first so the lambda can refer to itself and unsubscribe, which
            // makes it run on the first Loaded only.
            RoutedEventHandler? onLoaded = null;
            onLoaded = (_, _) =>
            {
                Loaded -= onLoaded;
                Geometry3D.GeometryBuilder.ApplyVisibiles(visibilies);
                Geometry3D.ForceToUpdateIgnoringVisibility();
            };
            Loaded += onLoaded;
        }

        // Folding or expanding is forced only when the viewport's current expand type differs from
        // the restored one.
        if (Viewport3D.ExpandType != ExpandType)
        {
            if (ExpandType == ViewportExpandType.None)
            {
                FoldDirectly();
            }
            else
            {
                if (!IsLoaded)
                {
                    // 设置保存信息时控件还没有渲染出来，此时的视图 3D 转换不是默认的相机视角，此时刷新一次能够让放大时的过渡动画比较自然。
                    Geometry3D.ForceToUpdateIgnoringVisibility();

                }

                ExpandDirectly(ExpandType);
            }
        }

        _isSettingSaveInfo = false;
    }
    #endregion

    #region protected override
    /// <summary>
    /// 处理边线粗细更改事件。
    /// </summary>
    /// <param name="oldThickness">旧的边线粗细。</param>
    /// <param name="newThickness">新的边线粗细。</param>
    protected override void OnThicknessChanged(double oldThickness, double newThickness)
    {
        // 如果是在设置保存信息的时候调用基类的 OnSomethingChanged() 方法，那么就会不符合预期，因此设置保存信息时直接跳过。
        if (_isSettingSaveInfo)
        {
            // Returning early also skips the size and location compensation below.
            return;
        }

        // The element grows by the change in thickness and shifts back by half of it, keeping its
        // centre; for example, going from 2 to 6 adds 4 to both width and height and moves
        // Location by (-2, -2).
        var deltaWidth = newThickness - oldThickness;
        var deltaHeight = newThickness - oldThickness;

        Width += deltaWidth;
        Height += deltaHeight;
        Location = new(Location.X - deltaWidth / 2, Location.Y - deltaHeight / 2);
    }

    /// <summary>
    /// 对 <see cref="T:System.Windows.Media.PointHitTestParameters" /> 标识的可视对象的命中测试结果。
    /// </summary>
    /// <param name="hitTestParameters">命中测试的相关信息。</param>
    /// <returns>命中测试的结果，如 System.Windows.Media.PointHitTestResult.</returns>
    protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
    {
        // 命中测试会在 UI 工作线程调用。

        if (hitTestParameters == null)
        {
            throw new ArgumentNullException(nameof(hitTestParameters));
        }

        // 如果在选中状态下，整个图形直接命中，用来移动图元;
        if (_isSelected)
        {
            // Any tested point inside the element hits it, even where no geometry is drawn, so a
            // selected shape can be dragged from anywhere.
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }

        // 避免保存图元加载时触发空异常。
        if (Viewport3D is null)
            return null;
        // 否则,选区无选中图形，直接透传
        return VisualTreeHelper.HitTest(Viewport3D, TranslatePoint(hitTestParameters.HitPoint, Viewport3D));
    }

    /// <summary>
    /// Selected and Unselected only toggle the flag that the point hit test reads.
    /// </summary>
    public void Selected()
    {
        _isSelected = true;
    }

    public void Unselected()
    {
        _isSelected = false;
    }

    /// <summary>
    /// 提供对几何图形的详细命中测试支持。
    /// </summary>
    /// <param name="hitTestParameters">包含命中测试参数的描述 <see cref="T:System.Windows.Media.GeometryHitTestParameters" />.</param>
    /// <returns>命中测试的结果的描述 <see cref="T:System.Windows.Media.GeometryHitTestResult" />.</returns>
    protected override GeometryHitTestResult? HitTestCore(GeometryHitTestParameters hitTestParameters)
    {
        // 命中测试会在 UI 工作线程调用。

        CheckNull(hitTestParameters, nameof(hitTestParameters));
        // CheckNull throws a NullReferenceException whose message names the null expression.
        CheckNull(hitTestParameters.HitGeometry, nameof(hitTestParameters) + "." + nameof(GeometryHitTestParameters.HitGeometry));

        // Both sides must be at most 6 for the hit to be ignored; a 5 by 5 probe returns null,
        // while a 5 by 10 one is tested.
        if (hitTestParameters.HitGeometry.Bounds.Width <= HitGeometryMinSize.Width && hitTestParameters.HitGeometry.Bounds.Height <= HitGeometryMinSize.Height)
        {
            // 如果点击的几何边界小于或等于最小命中尺寸，则认为没有任何命中上。
            return null;
        }

        var viewport = Viewport3D;
        CheckNull(viewport, nameof(viewport));

        Geometry viewportGeometry = null;
        // When expanded, the whole viewport rectangle counts as the hit region; otherwise the
        // builder's bounds geometry is used.
        if (Geometry.IsExpanded)
        {
            viewportGeometry = new RectangleGeometry
            {
                Rect = new Rect(0, 0, viewport.Width, viewport.Height)
            };
        }
        else
        {
            CheckNull(viewport.Content, nameof(viewport) + "." + nameof(GeometryViewport3D.Content));
            CheckNull(viewport.Content.GeometryBuilder, nameof(viewport) + "." + nameof(GeometryViewport3D.Content) + "." + nameof(GeometryVisual3D.GeometryBuilder));
            CheckNull(viewport.Content.GeometryBuilder.BoundsGeometry, nameof(viewport) + "." + nameof(GeometryViewport3D.Content) + "." + nameof(GeometryVisual3D.GeometryBuilder) + "." + nameof(GeometryBuilder.BoundsGeometry));

            viewportGeometry = viewport.Content.GeometryBuilder.BoundsGeometry;
        }

        CheckNull(viewportGeometry.Transform, "geometry" + "." + nameof(Geometry.Transform));
        // Rotates the region by Rotation about the element's centre so that it lines up with the
        // rotated element on the slide.
        viewportGeometry.Transform = new RotateTransform
        {
            CenterX = ActualWidth / 2.0,
            CenterY = ActualHeight / 2.0,
            Angle = Rotation
        };

        // IntersectionDetail values above Empty are FullyInside, FullyContains and Intersects, so
        // any overlap counts as a hit.
        var intersection = hitTestParameters.HitGeometry.FillContainsWithDetail(viewportGeometry);
        GeometryHitTestResult hitTestResult = null;
        if (intersection > IntersectionDetail.Empty)
        {
            hitTestResult = new GeometryHitTestResult(this, intersection);
        }

        return hitTestResult;
    }

    /// <summary>
    /// All fill overloads delegate to the geometry visual; the point-based line fill passes 15 as
    /// its third argument.
    /// </summary>
    public override bool FillSurface(Brush brush, Point point) => Geometry3D.FillSurface(brush, point);

    public override bool FillSurface(Brush brush, Model3D surface) => Geometry3D.FillSurface(brush, surface);

    public override bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface) => Geometry3D.FillSurface(surfaceInfo, surface);

    public override bool FillLine(Brush brush, Point point) => Geometry3D.FillLine(brush, point, 15);

    public override bool FillLine(Brush brush, Line3DProjection line) => Geometry3D.FillLine(brush, line);

    #endregion

    #region private events
    private void OnGeometry3DElementLoaded(object sender, RoutedEventArgs e)
    {
        // Only an element whose expand type is None is fully refreshed when it loads.
        if (ExpandType == ViewportExpandType.None)
        {
            Geometry3D.ForceToUpdate();
        }
    }

    private void OnExpanding(object sender, ExpandEventArgs e)
    {
        // When the element is not loaded, no offset is recorded, so OnExpanded leaves Location
        // unchanged.
        if (IsLoaded)
        {
            // HACK 2021-06-15 放大前记录相关数据，为了使放大过程前后图形的几何对象中心坐标相同。
            _expandingOffsetInViewport = Viewport3D.GetVisualOffset();
            _expandingCenterInSlide = Geometry2D.Center(Bounds);
        }
        else
        {
            _expandingOffsetInViewport = null;
        }

        // Forwards to the overridable OnExpanding(e) after recording the state, so overrides see
        // the event after the offset is captured.
        OnExpanding(e);
    }

    private void OnExpanded(object sender, ExpandEventArgs e)
    {
        if (IsLoaded && _expandingOffsetInViewport.HasValue)
        {
            // HACK 2021-06-15 放大后保持图形对象几何中心不变。
            HoldCurrentPosition(_expandingOffsetInViewport.Value, _expandingCenterInSlide);

            _expandingOffsetInViewport = null;
        }

        OnExpanded(e);
    }

    private void OnFolding(object sender, FoldEventArgs e)
    {
        if (IsLoaded)
        {
            // 2021-06-15 折叠前记录相关数据，为了使折叠过程前后图形的几何对象中心坐标相同。
            _foldingOffsetInViewport = Viewport3D.GetVisualOffset();
            _foldingCenterInSlide = Geometry2D.Center(Bounds);
        }

        OnFolding(e);
    }

    private void OnFolded(object sender, FoldEventArgs e)
    {
        if (IsLoaded && _foldingOffsetInViewport.HasValue)
        {
            // 2021-06-15 折叠后保持图形对象几何中心不变。
            HoldCurrentPosition(_foldingOffsetInViewport.Value, _foldingCenterInSlide);

            _foldingOffsetInViewport = null;
        }

        OnFolded(e);
    }

    private void OnManipulationStarted(object sender, EventArgs e)
    {
        // Maps the manipulator centre to slide space, rotating it about the current Bounds centre.
        _manipulationCenterInSlide = ViewportPointToSlide(Viewport3D.ManipulatorCenter);

        OnManipulation3DStarted();
    }

    private void OnManipulationCompleted(object sender, EventArgs e)
    {
        // Uses the manipulator centre after the manipulation and moves Location so that this
        // centre lands on the recorded slide point.
        KeepCenterInSlide(_manipulationCenterInSlide, Viewport3D.ManipulatorCenter);

        OnManipulation3DCompleted();
    }
    #endregion

    #region private methods
    /// <summary>
    /// Offsets the point by Location, then rotates it by Rotation about the given centre, or about
    /// the Bounds centre if none is given. With Location (100, 50), the point (10, 0) and Rotation
    /// 0, the result is (110, 50).
    /// </summary>
    private Point ViewportPointToSlide(Point pointInViewport, Point? centerInViewport = null)
    {
        pointInViewport.Offset(Location.X, Location.Y);

        centerInViewport ??= Geometry2D.Center(Bounds);
        var centerX = centerInViewport.Value.X;
        var centerY = centerInViewport.Value.Y;

        return new RotateTransform(Rotation, centerX, centerY).Transform(pointInViewport);
    }

    /// <summary>
    /// 保持指定的几何中心点照射到 <paramref name="newCenterInViewport"/> 上。
    /// </summary>
    /// <param name="oldCenterInSlide">图元相对于 Slide 的想要保持的位置。</param>
    /// <param name="newCenterInViewport">图形对象的相机位移发生变化之后的几何中心点。</param>
    private void KeepCenterInSlide(Point oldCenterInSlide, Point newCenterInViewport)
    {
        // With Rotation 0, an old centre of (200, 100), a new centre of (30, 20) and a size of 100
        // by 60, the desired point is (170, 80) and Location becomes (170, 80), so viewport point
        // (30, 20) sits at (200, 100).
        var offsetAfterTransformed = (new Point() - newCenterInViewport).Rotate(-Rotation);
        var desiredCenter = oldCenterInSlide + offsetAfterTransformed;
        var oldCenterOffset = (new Point() - new Point(Width / 2, Height / 2)).Rotate(-Rotation);
        var currentCenter = desiredCenter - oldCenterOffset;

        Location = new(currentCenter.X - Width / 2, currentCenter.Y - Height / 2);
    }

    /// <summary>
    /// 保持当前图元的位置不变。
    /// </summary>
    /// <param name="oldOffsetInViewport">三维视口内产生图形位移之前的相机偏移量。</param>
    private void HoldCurrentPosition(Vector oldOffsetInViewport, Point centerInSlide)
    {
        // The change in camera offset is how far the drawn shape moved inside the viewport; it is
        // then mapped to slide space around the recorded centre.
        var deltaOffset = oldOffsetInViewport - Viewport3D.GetVisualOffset();

        var desiredPosition = ViewportPointToSlide(new Point() + deltaOffset, centerInSlide);

        // 矩阵计算，简化计算过程。

        var radian = MathHelper.DegreesToRadians(Rotation);
        var sin = Math.Sin(radian);
        var cos = Math.Cos(radian);

        var first = new MatrixTransform(cos, sin, -sin, cos, desiredPosition.X, desiredPosition.Y);
        var center = first.Transform(new Point(Width / 2, Height / 2));

        var second = new RotateTransform(-Rotation, center.X, center.Y);

        Location = second.Transform(desiredPosition);
    }
    #endregion

    #region protected types
    /// <inheritdoc />
    protected override Geometry GetLayoutClip(Size layoutSlotSize)
    {
        // 几何图元自己能处理。
        return null;
    }
    #endregion

    #region private types
    /// <summary>
    /// Generic helper that throws when a required reference is null; CallerArgumentExpression
    /// supplies the text used in the message.
    /// </summary>
    private static void CheckNull<T>([System.Diagnostics.CodeAnalysis.AllowNull][System.Diagnostics.CodeAnalysis.NotNull] T value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string? argumentExpression = null) where T : class
    {
        if (value is null)
        {
            throw new NullReferenceException(argumentExpression + " is null.");
        }
    }
    #endregion

    #region private static
    // 几何命中测试的最小尺寸。
    private static readonly Size HitGeometryMinSize = new(6, 6);
    #endregion
}
