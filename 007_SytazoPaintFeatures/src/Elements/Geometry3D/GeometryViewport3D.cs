/*
 * Hosts a GeometryVisual3D inside a WPF Viewport3D and keeps the control's Width and Height, the
 * inner viewport size and a translation in step with the geometry's projected bounds, in both its
 * folded and expanded forms. Five child visuals are stacked in a fixed order: dashed hidden lines,
 * the 3D geometry, solid visible lines, and two extra Viewport3DVisuals for the rotation and
 * resizing manipulators, all sharing one camera. Bounds changes, arrange passes and expand/fold
 * callbacks from a player built for the content all lead into AdjustContentToFitViewport3D, which
 * records the resulting viewport for later restoring. Manipulator drags are bracketed by
 * BeginManipulating and EndManipulating, which suspend refitting, snapshot the content bounds and
 * rescale the control once the drag ends.
 */
using Sytazo.Linq;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D {
    public sealed class GeometryViewport3D : Viewport3D, IManipulator {
        /// <summary>
        /// Getters marked with "=&gt;" build a new value on every read, so callers can't change the
        /// shared default through the returned object.
        /// </summary>
        public static Vector3D DefaultLightDirection { get => new(-3, -2, -1); }
        public static Color DefaultLightColor { get => Colors.White; }
        public static Color DefaultLightGrayColor { get => Color.FromRgb(100, 100, 100); }
        public static double DefaultCameraViewWidth { get; set; } = 12;
        /// <summary>
        /// The default camera position (30, 20, 50) is exactly 10 times the negated default look
        /// direction (-3, -2, -5), so the default camera looks straight at the 3D origin.
        /// </summary>
        public static Point3D DefaultCameraPosition { get; set; } = new(30, 20, 50);
        /// <summary>
        /// The spot light starts at the same point as the default camera but shines along
        /// DefaultLightDirection, not DefaultLookDirection.
        /// </summary>
        public static Point3D DefaultLightPosition { get => new(30, 20, 50); }
        public static Vector3D DefaultLookDirection { get; set; } = new(-3, -2, -5);
        /// <summary>
        /// Initial Width and Height of the control, set in InitializeGeometryVisual before any
        /// content fitting happens.
        /// </summary>
        public static Size DefaultViewport3DSize = new(300, 300);
        /// <summary>
        /// Initial Viewport of the geometry visual. It is also the reference width that
        /// KeepResizingManipulatorSpecifiedThickness divides by to keep manipulator strokes a
        /// steady size.
        /// </summary>
        public static Size DefaultViewportSize = new(1000, 1000);

        /// <summary>
        /// True between BeginManipulating and EndManipulating. While set, OnVisualBoundsChanged
        /// does no refitting, so the control is resized only once when the drag ends.
        /// </summary>
        private bool _isManipulating;

        /// <summary>
        /// Content bounds captured in BeginManipulating. ApplyManipulationToViewport3D compares the
        /// final bounds against it to get the scale factors.
        /// </summary>
        private Rect _oldContentBounds;

        /// <summary>
        /// Width and Height saved when the folded fit runs before the control is loaded. The
        /// expanded fit falls back to this size when the expanded bounds contain NaN or the control
        /// isn't loaded yet.
        /// </summary>
        private Size _originalSize;
        /// <summary>
        /// Control size stored each time a folded fit is applied. OnFolded restores it so the
        /// control returns to its pre-expansion size.
        /// </summary>
        private Size _foldedSize;
        private Rect _expandedViewport;
        private Rect _foldedViewport;

        private readonly RotationManipulators _rotation;
        private readonly ResizingManipulators _resizing;
        private readonly AmbientLight _ambientLight;
        /// <summary>
        /// Light collection shared with the geometry's Model3DGroup. Adding or removing
        /// _ambientLight here changes the lighting of the displayed geometry directly.
        /// </summary>
        private readonly Model3DCollection _lights;

        /// <summary>
        /// Player created for the current Content in UpdateContent. It drives the expand and fold
        /// animations and reports their progress through the four events subscribed there.
        /// </summary>
        private IGeometry3DPlayer _player;

        public readonly Size MinViewportSize;
        public readonly Size DefaultRotationViewportSize;
        public const double DefaultResizingThickness = 0.015;
        public const double DefaultResizingRadius = 0.07;

        /// <summary>
        /// 使用平行投影或者透视投影。
        /// </summary>
        public bool IsOrthogonal {
            get => (bool)GetValue(IsOrthogonalProperty);
            set => SetValue(IsOrthogonalProperty, value);
        }

        /// <summary>
        /// 由 <see cref="GeometryViewport3D"/> 负责可视化的几何图元。
        /// </summary>
        public GeometryVisual3D Content {
            get => (GeometryVisual3D)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// 设置线条是否可见。
        /// </summary>
        public bool IsLineVisible {
            get => (bool)GetValue(IsLineVisibleProperty);
            set => SetValue(IsLineVisibleProperty, value);
        }

        /// <summary>
        /// 设置曲面是否可见。
        /// </summary>
        public bool IsSurfaceVisible {
            get => (bool)GetValue(IsSurfaceVisibleProperty);
            set => SetValue(IsSurfaceVisibleProperty, value);
        }

        /// <summary>
        /// 设置旋转操纵器是否可见。
        /// </summary>
        public bool IsRotationManipulatorVisible {
            get => (bool)GetValue(IsRotationManipulatorVisibleProperty);
            set => SetValue(IsRotationManipulatorVisibleProperty, value);
        }

        /// <summary>
        /// 设置缩放操纵器是否可见。
        /// </summary>
        public bool IsResizingManipulatorVisible {
            get => (bool)GetValue(IsResizingManipulatorVisibleProperty);
            set => SetValue(IsResizingManipulatorVisibleProperty, value);
        }

        /// <summary>
        /// 设置在Z轴方向的缩放是否可用。
        /// </summary>
        public bool IsZResizingEnabled {
            get => (bool)GetValue(IsZResizingEnabledProperty);
            set => SetValue(IsZResizingEnabledProperty, value);
        }

        /// <summary>
        /// 设置在Z轴方向的旋转是否可用。
        /// </summary>
        public bool IsZRotationEnabled {
            get => (bool)GetValue(IsZRotationEnabledProperty);
            set => SetValue(IsZRotationEnabledProperty, value);
        }

        /// <summary>
        /// Hides the base Camera setter so only this control can replace the camera. The rotation
        /// and resizing visuals bind to this property in order to share its projection.
        /// </summary>
        public new Camera Camera {
            get => base.Camera;
            private set => base.Camera = value;
        }

        /// <summary>
        /// Screen position of the 3D origin, refreshed at the start and end of every manipulation.
        /// </summary>
        public Point ManipulatorCenter { get; private set; }

        /// <summary>
        /// Zero after a fold, otherwise the type passed to the most recent Expand or
        /// ExpandDirectly.
        /// </summary>
        public int ExpandType { get; private set; }

        /// <summary>
        /// The setter resizes the geometry visual's viewport at once but applies no offset. Both
        /// this and FoldedViewport resize the same visual, so whichever is set last decides its
        /// size.
        /// </summary>
        public Rect ExpandedViewport {
            get => _expandedViewport;
            set {
                _expandedViewport = value;
                SetGeometryVisualViewportSize(value.Size);
            }
        }

        public Rect FoldedViewport {
            get => _foldedViewport;
            set {
                _foldedViewport = value;
                SetGeometryVisualViewportSize(value.Size);
            }
        }

        public event EventHandler<Manipulation3DEventArgs> ManipulationStarted;
        public event EventHandler<Manipulation3DEventArgs> ManipulationCompleted;
        public event EventHandler<Manipulation3DEventArgs> ManipulationDelta;
        public event EventHandler<ExpandEventArgs> Expanding;
        public event EventHandler<ExpandEventArgs> Expanded;
        public event EventHandler<FoldEventArgs> Folding;
        public event EventHandler<FoldEventArgs> Folded;

        /// <summary>
        /// Model visuals added here go into the base Viewport3D's own Viewport3DVisual, which is
        /// later exposed as GeometryVisual. Lights and content therefore share its camera.
        /// </summary>
        private Visual3DCollection Children { get => base.Children; }

        private Viewport3DVisual GeometryVisual { get; set; }
        private DrawingVisual VisibleLineVisual { get; set; }
        private DrawingVisual InvisibleLineVisual { get; set; }
        private Viewport3DVisual RotationVisual { get; set; }
        private Viewport3DVisual ResizingVisual { get; set; }

        /// <summary>
        /// Defaults to true, so the first InitializeCamera call creates an orthographic camera.
        /// Each change rebuilds the camera at the default position.
        /// </summary>
        public static readonly DependencyProperty IsOrthogonalProperty =
           DependencyProperty.Register("IsOrthogonal", typeof(bool), typeof(GeometryViewport3D), new PropertyMetadata(true,
               (o, args) => ((GeometryViewport3D)o).OnIsOrthogonalChanged()));

        /// <summary>
        /// Setting this runs UpdateContent, which rewires events and bindings and builds a new
        /// player.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(GeometryVisual3D), typeof(GeometryViewport3D), new PropertyMetadata(null,
                (o, args) => ((GeometryViewport3D)o).OnContentChanged(args)));

        /// <summary>
        /// This property and IsSurfaceVisible are given one-way bindings from the content in
        /// UpdateContent. Both are registered without BindsTwoWayByDefault, so BindingMode.Default
        /// resolves to OneWay.
        /// </summary>
        public static readonly DependencyProperty IsLineVisibleProperty =
            DependencyProperty.Register("IsLineVisible", typeof(bool), typeof(GeometryViewport3D), new PropertyMetadata(true));

        public static readonly DependencyProperty IsSurfaceVisibleProperty =
           DependencyProperty.Register("IsSurfaceVisible", typeof(bool), typeof(GeometryViewport3D), new PropertyMetadata(false));

        /// <summary>
        /// Changing either manipulator visibility flag attaches or detaches that manipulator and
        /// turns ClipToBounds off whenever any manipulator is shown.
        /// </summary>
        public static readonly DependencyProperty IsRotationManipulatorVisibleProperty =
           DependencyProperty.Register("IsRotationManipulatorVisible", typeof(bool), typeof(GeometryViewport3D), new PropertyMetadata(false,
               (o, args) => ((GeometryViewport3D)o).OnManipulatorVisibleChanged()));

        public static readonly DependencyProperty IsResizingManipulatorVisibleProperty =
           DependencyProperty.Register("IsResizingManipulatorVisible", typeof(bool), typeof(GeometryViewport3D), new PropertyMetadata(false,
               (o, args) => ((GeometryViewport3D)o).OnManipulatorVisibleChanged()));

        /// <summary>
        /// Copied to the resizing manipulator only when it is attached in InitializeManipulators.
        /// Later changes have no effect until the manipulator is detached and attached again.
        /// </summary>
        public static readonly DependencyProperty IsZResizingEnabledProperty =
          DependencyProperty.Register("IsZResizingEnabled", typeof(bool), typeof(GeometryViewport3D), new PropertyMetadata(true));

        public static readonly DependencyProperty IsZRotationEnabledProperty =
          DependencyProperty.Register("IsZRotationEnabled", typeof(bool), typeof(GeometryViewport3D), new PropertyMetadata(true));

        /// <summary>
        /// The order of the steps matters. Content is set first so its player exists before
        /// anything else. Child visuals are added in their stacking order. The resizing visual
        /// binds to GeometryVisual's Viewport, so it has to come after InitializeGeometryVisual.
        /// The manipulators and their lights need both manipulator visuals to exist. With the
        /// default visibility flags, InitializeManipulators takes only its detach branches, which
        /// find nothing to remove.
        /// </summary>
        public GeometryViewport3D(GeometryVisual3D visual) {
            _rotation = new RotationManipulators();
            _resizing = new ResizingManipulators();
            _ambientLight = new AmbientLight() { Color = DefaultLightColor };
            _lights = new Model3DCollection {
                new DirectionalLight {
                    Direction = DefaultLightDirection,
                    Color = DefaultLightColor, 
                },
                new SpotLight {
                    Color = DefaultLightColor,
                    Position = DefaultLightPosition,
                    Direction = DefaultLightDirection
                }
            };
            MinViewportSize = new Size(1d, 1d);
            DefaultRotationViewportSize = new Size(500d, 500d);
            Content = visual;
            InitializeInvisibleLineVisual();
            InitializeGeometryVisual();
            InitializeVisibleLineVisual();
            InitializeGeometryLight();
            InitializeCamera();
            InitializeRotationVisual();
            InitializeResizingVisual();
            InitializeManipulators();
            InitializeRotationLight();
            InitializeResizingLight();
        }

        /// <summary>
        /// 开始进入操纵状态。
        /// </summary>
        public void BeginManipulating() {
            _isManipulating = true;
            // This snapshot must be taken before any manipulation delta changes the content.
            // EndManipulating divides the final bounds by it.
            _oldContentBounds = Content.GeometryBuilder.CalculatePositionBounds();
            Content.IsLiveRendering = true;
            //关闭后，操作操纵器可以越出GeometryViewport3D的视图区域。
            if (!HasAnyManipulator()) {
                // When a manipulator is visible, clipping is already off through
                // OnManipulatorVisibleChanged. Only the no-manipulator case needs toggling around
                // the drag.
                ClipToBounds = false;
            }
        }

        /// <summary>
        /// 结束操纵状态，应用对Viewport3D视图区域的转换。
        /// </summary>
        public void EndManipulating() {
            _isManipulating = false;
            // Only when the content bounds actually changed is the control rescaled and then refit
            // to its new Width and Height. Otherwise the size is left alone and only the rotation
            // manipulator is recentred.
            if (ApplyManipulationToViewport3D()) {
                AdjustContentToFitViewport3D(new Size(Width, Height));
            }
            AdjustRotationManipulatorToCenter();
            Content.IsLiveRendering = false;
            //开启后，GeometryViewport3D对操纵器进行了裁剪。
            if (!HasAnyManipulator()) {
                ClipToBounds = true;
            }
            // The lines are redrawn last so they match the final fitted transform and the content
            // with live rendering turned off.
            UpdateProjectionLines();
        }

        /// <summary>
        /// 获取用于显示几何图元的Viewport3DVisual所在的偏移坐标。
        /// </summary>
        public Vector GetVisualOffset() {
            var transform = GeometryVisual?.Transform;
            return transform is null ? default : new Vector(transform.Value.OffsetX, transform.Value.OffsetY);
        }

        /// <summary>
        /// Sets the animation length on the player before starting it. ExpandType is updated only
        /// after Expand returns.
        /// </summary>
        public void Expand(Duration duration, int type = 1) {
            _player.Duration = duration;
            _player.Expand(type);
            ExpandType = type;
        }

        /// <summary>
        /// Same as Expand, but stops the player right after starting it instead of leaving the
        /// animation running.
        /// </summary>
        public void ExpandDirectly(Duration duration, int type = 1) {
            _player.Duration = duration;
            _player.Expand(type);
            _player.Stop();
            ExpandType = type;
        }

        public void Fold(Duration duration) {
            _player.Duration = duration;
            _player.Fold();
            ExpandType = 0;
        }

        /// <summary>
        /// Keeps whatever Duration the player was last given, then stops it right away.
        /// </summary>
        public void FoldDirectly() {
            _player.Fold();
            _player.Stop();
            ExpandType = 0;
        }

        public void Stop() {
            _player.Stop();
        }

        /// <summary>
        /// 作为TVisual3D容器的GeometryViewport3D有 5 个 子 Visual: 可视化几何图元的Viewport3DVisual, 
        /// InvisualLineVisual (DrawingVisual), VisibleLineVisual, 可视化旋转操纵器和缩放操纵器的Viewport3DVisual。
        /// </summary>
        protected override int VisualChildrenCount { get => 5; }

        /// <summary>
        /// GetVisualChild 需要按照 DrawingVisual, GeometryVisual, VisibleLineVisual, OperationVisual, ResizingVisual 排序返回。
        /// </summary>
        /// <exception cref="IndexOutOfRangeException"></exception>
        protected override Visual GetVisualChild(int index) {
            if (index == 0)
                return InvisibleLineVisual;
            if (index == 1)
                return GeometryVisual;
            if (index == 2)
                return VisibleLineVisual;
            if (index == 3)
                return RotationVisual;
            if (index == 4)
                return ResizingVisual;
            throw new IndexOutOfRangeException(nameof(index));
        }

        protected override Size ArrangeOverride(Size finalSize) {
            //如果旋转操纵器可见，那么在旋转的过程中，父容器可能会调整GeometryViewport3D的尺寸，
            //但是由于Width和Height已经被我们给人工干预了，因此会导致效果不符合预期；这里需要重新计算Width和Height。
            if (!HasAnyManipulator()) {
                // Refits only when the arranged size differs from the current RenderSize. This
                // keeps repeated arrange passes from redoing the fit.
                if (!Nearly.Equals(finalSize, RenderSize)) {
                    AdjustContentToFitViewport3D(finalSize);
                    // During expansion the player controls the geometry, so the forced refresh is
                    // skipped.
                    if (!Content.IsExpanding)
                        Geometry3DHelper.ForceToUpdateIgnoringVisibility(Content);
                }
            }
            // The size given by the parent is returned unchanged, and the base class arrange logic
            // is not called.
            return finalSize;
        }

        private void InitializeInvisibleLineVisual() {
            InvisibleLineVisual = new DrawingVisual();
            // Added first so it becomes the lowest child, matching index 0 in GetVisualChild.
            AddVisualChild(InvisibleLineVisual);
        }

        private void InitializeGeometryVisual() {
            Width = DefaultViewport3DSize.Width;
            Height = DefaultViewport3DSize.Height;
            //Viewport3D构造时会先添加一个默认的Viewport3DVisual，这里使用 index 0。
            GeometryVisual = (Viewport3DVisual)base.GetVisualChild(0);
            if (GeometryVisual is null)
                throw new InvalidOperationException("GeometryVisual is null");
            // Removing and re-adding the visual makes this control its visual parent, so the
            // overridden GetVisualChild can report it at index 1.
            RemoveVisualChild(GeometryVisual);
            AddVisualChild(GeometryVisual);
            GeometryVisual.Viewport = new Rect(DefaultViewportSize);
        }

        private void InitializeVisibleLineVisual() {
            VisibleLineVisual = new DrawingVisual();
            AddVisualChild(VisibleLineVisual);
        }

        private void InitializeRotationVisual() {
            RotationVisual = new Viewport3DVisual {
                Viewport = new Rect(DefaultRotationViewportSize)
            };
            // Binding the camera keeps the rotation manipulator projected the same way as the
            // geometry. The binding picks up a camera replaced later by InitializeCamera.
            BindingOperations.SetBinding(RotationVisual, Viewport3DVisual.CameraProperty, new Binding("Camera") { Source = this });
            AddVisualChild(RotationVisual);
        }

        private void InitializeResizingVisual() {
            ResizingVisual = new Viewport3DVisual();
            BindingOperations.SetBinding(ResizingVisual, Viewport3DVisual.CameraProperty, new Binding("Camera") { Source = this });
            // The resizing visual follows the geometry viewport's size, and
            // ApplyTransformToVisuals gives it the same translation, so the box stays over the
            // geometry.
            BindingOperations.SetBinding(ResizingVisual, Viewport3DVisual.ViewportProperty, new Binding("Viewport") { Source = GeometryVisual });
            AddVisualChild(ResizingVisual);
        }

        private void InitializeCamera() {
            // A perspective camera keeps its default field of view. Only the orthographic camera
            // gets an explicit view width (12 by default).
            if (IsOrthogonal) {
                Camera = new OrthographicCamera {
                    Width = DefaultCameraViewWidth
                };
            } else {
                Camera = new PerspectiveCamera();
            }
            ((ProjectionCamera)Camera).Position = DefaultCameraPosition;
            ((ProjectionCamera)Camera).LookDirection = DefaultLookDirection;
        }

        private void InitializeGeometryLight() {
            // Geometry lighting is built from the shared _lights collection, so AddAmbientLight
            // and RemoveAmbientLight change it later without rebuilding this model.
            Children.Add(new ModelVisual3D {
                Content = new Model3DGroup {
                    Children = _lights,
                }
            });
        }

        private void InitializeRotationLight() {
            // The manipulators get their own dimmer gray directional light plus a default ambient
            // light, separate from the geometry lights.
            RotationVisual.Children.Add(new ModelVisual3D {
                Content = new Model3DGroup {
                    Children = new Model3DCollection {
                        new DirectionalLight {
                            Direction = DefaultLightDirection,
                            Color = DefaultLightGrayColor
                        },
                        new AmbientLight(),
                    },
                },
            });
        }

        private void InitializeResizingLight() {
            ResizingVisual.Children.Add(new ModelVisual3D {
                Content = new Model3DGroup {
                    Children = new Model3DCollection {
                        new DirectionalLight {
                            Direction = DefaultLightDirection,
                            Color = DefaultLightGrayColor
                        },
                        new AmbientLight(),
                    },
                },
            });
        }

        private void UpdateProjectionLines() {
            // Returns silently if called before the content and both line visuals exist, for
            // example while the constructor is still running.
            if (Content is null || InvisibleLineVisual is null || VisibleLineVisual is null)
                return;
            // One solid round-capped pen is built per line group, keyed by the same group flag
            // that each projected line carries.
            var visualizedLinePens = new Dictionary<int, Pen>();
            foreach (var item in Content.LineBrushes) {
                visualizedLinePens.Add(item.Key, new Pen(item.Value, Content.LineThickness) {
                    StartLineCap = PenLineCap.Round,
                    EndLineCap = PenLineCap.Round
                });
            }
            // The brushes are cloned so that the 0.3 opacity below affects only the dashed
            // hidden-line pens and leaves the content's own brushes and the solid pens unchanged.
            // Freezable.Clone also returns an unfrozen copy whose Opacity can be set.
            var invisibleLineBrushes = new Dictionary<int, Brush>();
            foreach (var item in Content.LineBrushes) {
                invisibleLineBrushes.Add(item.Key, item.Value.Clone());
            }
            var invisibleLinePens = new Dictionary<int, Pen>();
            foreach (var item in invisibleLineBrushes) {
                invisibleLinePens.Add(item.Key, new Pen(item.Value, Content.LineThickness) {
                    DashStyle = DashStyles.Dash,
                    StartLineCap = PenLineCap.Round,
                    EndLineCap = PenLineCap.Round
                });
            }
            invisibleLinePens.ForEach(x => x.Value.Brush.Opacity = 0.3);
            // Hidden lines go into the bottom visual as faint dashes. A line whose GroupFlag has
            // no brush in LineBrushes is not drawn at all.
            using (DrawingContext dc = InvisibleLineVisual.RenderOpen()) {
                foreach (var line in Content.Lines.Where(x => !x.IsVisible)) {
                    if (invisibleLineBrushes.ContainsKey(line.GroupFlag)) {
                        dc.DrawLine(invisibleLinePens[line.GroupFlag], line.Start, line.End);
                    }
                }
                dc.Close();
            }
            // Visible lines are drawn solid in the visual stacked above the geometry.
            using (DrawingContext dc = VisibleLineVisual.RenderOpen()) {
                foreach (var line in Content.Lines.Where(x => x.IsVisible)) {
                    if (visualizedLinePens.ContainsKey(line.GroupFlag)) {
                        dc.DrawLine(visualizedLinePens[line.GroupFlag], line.Start, line.End);
                    }
                }
                dc.Close();
            }
        }

        private void UpdateContent(GeometryVisual3D oldVisual, GeometryVisual3D newVisual) {
            // The old visual's event handlers are removed before it is dropped. Its player is also
            // detached and disposed, so callbacks from it no longer reach this control.
            if (oldVisual != null) {
                oldVisual.BoundsChanged -= OnVisualBoundsChanged;
                oldVisual.LinesUpdated -= OnVisualOnLinesUpdated;
                if (Children.Contains(oldVisual)) {
                    Children.Remove(oldVisual);
                }
                if (_player != null) {
                    _player.Expanding -= OnExpanding;
                    _player.Expanded -= OnExpanded;
                    _player.Folding -= OnFolding;
                    _player.Folded -= OnFolded;
                    _player.Dispose();
                }
            }
            if (newVisual != null) {
                // Removing each handler before adding it keeps one subscription per event, even if
                // the same visual is assigned again.
                newVisual.BoundsChanged -= OnVisualBoundsChanged;
                newVisual.BoundsChanged += OnVisualBoundsChanged;
                newVisual.LinesUpdated -= OnVisualOnLinesUpdated;
                newVisual.LinesUpdated += OnVisualOnLinesUpdated;
                //DataBinding:
                SetBinding(IsLineVisibleProperty, new Binding {
                    Source = newVisual,
                    Path = new PropertyPath("IsLineVisible"),
                    Mode = BindingMode.Default
                });
                SetBinding(IsSurfaceVisibleProperty, new Binding {
                    Source = newVisual,
                    Path = new PropertyPath("IsSurfaceVisible"),
                    Mode = BindingMode.Default
                });
                if (!Children.Contains(newVisual)) {
                    Children.Add(newVisual);
                }
                // The player is chosen for the current Content, which already holds newVisual when
                // this property-changed callback runs. A null result is treated as a fatal setup
                // error.
                _player = Geometry3DPlayerFactory.CreatePlayer(Content);
                if (_player is null)
                    throw new InvalidOperationException("_player is null; Failed to find palyer for Content");
                _player.Expanding += OnExpanding;
                _player.Expanded += OnExpanded;
                _player.Folding += OnFolding;
                _player.Folded += OnFolded;
            }
        }

        private void InitializeManipulators() {
            //RotationManipulators 
            if (IsRotationManipulatorVisible) {
                // The Contains checks make attach and detach idempotent, so repeated visibility
                // changes never double-subscribe handlers or add the manipulator twice.
                if (!RotationVisual.Children.Contains(_rotation)) {
                    _rotation.Target = Content;
                    _rotation.ManipulationStarted += OnRotationStarted;
                    _rotation.ManipulationCompleted += OnRotationCompleted;
                    _rotation.ManipulationDelta += OnManipulationDelta;
                    RotationVisual.Children.Add(_rotation);
                    // The new rotation manipulator is moved so its centre sits over the screen
                    // position of the 3D origin.
                    AdjustRotationManipulatorToCenter();
                }
            } else {
                if (RotationVisual.Children.Contains(_rotation)) {
                    _rotation.Target = null;
                    _rotation.ManipulationStarted -= OnRotationStarted;
                    _rotation.ManipulationCompleted -= OnRotationCompleted;
                    _rotation.ManipulationDelta -= OnManipulationDelta;
                    RotationVisual.Children.Remove(_rotation);
                }
            }
            //ResizingManipulators
            if (IsResizingManipulatorVisible) {
                if (!ResizingVisual.Children.Contains(_resizing)) {
                    _resizing.Target = Content;
                    _resizing.IsZVisibile = IsZResizingEnabled;
                    _resizing.SizeChanged += OnResizingSizeChanged;
                    _resizing.ManipulationStarted += OnResizingStarted;
                    _resizing.ManipulationCompleted += OnResizingCompleted;
                    _resizing.ManipulationDelta += OnManipulationDelta;
                    ResizingVisual.Children.Add(_resizing);
                    // While the resizing box is shown, the content is told not to be
                    // line-visibility sensitive. This is switched back on when the box is removed.
                    Content.IsLineVisibilitySensitive = false;
                    AdjustResizingManipulatorSize();
                    // Sizing comes first, then the stroke thickness and handle radius are scaled
                    // to the current viewport.
                    KeepResizingManipulatorSpecifiedThickness();
                }
            } else {
                if (ResizingVisual.Children.Contains(_resizing)) {
                    _resizing.Target = null;
                    _resizing.SizeChanged -= OnResizingSizeChanged;
                    _resizing.ManipulationStarted -= OnResizingStarted;
                    _resizing.ManipulationCompleted -= OnResizingCompleted;
                    _resizing.ManipulationDelta -= OnManipulationDelta;
                    ResizingVisual.Children.Remove(_resizing);
                    Content.IsLineVisibilitySensitive = true;
                }
            }
        }

        /// <summary>
        /// 自适应期望尺寸对Content进行居中调整。
        /// </summary>
        private void AdjustContentToFitViewport3D(Size desiredSize) {
            if (Content is not null && GeometryVisual is not null) {
                //1.当前状态是正处在展开状态
                if (Content.IsExpanding) {
                    // Expanded fit: the control takes the size of the expanded bounds plus one
                    // line thickness. The content is shifted so the bounds' top-left lands half a
                    // thickness inside the control. For example, with bounds left -20 and
                    // thickness 2, offsetX is 1 + 20 = 21.
                    var bounds = Content.ExpandedBounds;
                    var lineThickness = Content.LineThickness;
                    var width = bounds.Width + lineThickness;
                    var height = bounds.Height + lineThickness;
                    if (width < 0) width = 0;
                    if (height < 0) height = 0;
                    var offsetX = lineThickness / 2 - bounds.Left;
                    var offsetY = lineThickness / 2 - bounds.Top;
                    // If the bounds are unusable or the control isn't loaded, it falls back to the
                    // size stored in _originalSize and the offset stored in _expandedViewport.
                    if (MathHelper.HasAnyNaN(bounds) || !IsLoaded) {
                        Width = _originalSize.Width;
                        Height = _originalSize.Height;
                        offsetX = _expandedViewport.Left;
                        offsetY = _expandedViewport.Top;
                    } else {
                        if (!Nearly.Equals(width, Width)) {
                            Width = width;
                        }
                        if (!Nearly.Equals(height, Height)) {
                            Height = height;
                        }
                    }
                    ApplyTransformToVisuals(offsetX, offsetY);
                }
                //2.不在展开状态，那么对应的就应该是折叠状态
                else {
                    // The folded fit runs once the control is loaded, or when no expanded viewport
                    // is recorded. Otherwise the current size is only saved as _originalSize for
                    // the expanded fallback.
                    if (IsLoaded || MathHelper.IsZeroSize(ExpandedViewport)) {
                        var viewport = GeometryVisual.Viewport;
                        var bounds = Content.GeometryBuilder.CalculatePositionBounds();
                        // With NaN bounds, the last recorded folded viewport size and offset are
                        // restored, and scaling is skipped.
                        if (MathHelper.HasAnyNaN(bounds)) {
                            SetGeometryVisualViewportSize(_foldedViewport.Size);
                            ApplyTransformToVisuals(_foldedViewport.X, _foldedViewport.Y);
                            return;
                        }
                        // These offsets, taken from Content.Bounds, are used as-is when the
                        // position bounds are empty or zero and no scaling happens.
                        double offsetX = Content.LineThickness / 2 - Content.Bounds.Left;
                        double offsetY = Content.LineThickness / 2 - Content.Bounds.Top;
                        if (bounds != Rect.Empty && bounds != new Rect()) {
                            double scaleX = (desiredSize.Width - Content.LineThickness) / bounds.Width;
                            double scaleY = (desiredSize.Height - Content.LineThickness) / bounds.Height;
                            // The smaller of the two factors keeps the aspect ratio and fits the
                            // desired size. For example, with desired 300x200, thickness 2 and
                            // bounds 149x49: scaleX = 298/149 = 2 and scaleY = 198/49 ≈ 4.04, so k
                            // = 2, giving Width 149*2+2 = 300 and Height 49*2+2 = 100.
                            double k = scaleX < scaleY ? scaleX : scaleY;
                            double boundsW = bounds.Width * k + Content.LineThickness;
                            double boundsH = bounds.Height * k + Content.LineThickness;
                            if (boundsW < 0) boundsW = 0;
                            if (boundsH < 0) boundsH = 0;
                            if (!Nearly.Equals(Width, boundsW) || !Nearly.Equals(Height, boundsH)) {
                                Width = boundsW;
                                Height = boundsH;
                            }
                            // The viewport is scaled by the same k (1000 becomes 2000 in the
                            // example) so the projected geometry grows with the control. It is
                            // kept at least 1 unit in each direction.
                            double vW = viewport.Width * k;
                            double vH = viewport.Height * k;
                            if (vW < MinViewportSize.Width)
                                vW = MinViewportSize.Width;
                            if (vH < MinViewportSize.Height)
                                vH = MinViewportSize.Width;
                            viewport = new Rect(0, 0, vW, vH);
                            if (!Nearly.Equals(viewport, GeometryVisual.Viewport)) {
                                GeometryVisual.Viewport = viewport;
                                // Projected positions depend on the viewport size, so the bounds
                                // are measured again after resizing it. The offsets are then taken
                                // from the fresh bounds.
                                bounds = Content.GeometryBuilder.CalculatePositionBounds();
                            }
                            offsetX = Content.LineThickness / 2 - bounds.Left;
                            offsetY = Content.LineThickness / 2 - bounds.Top;
                        }
                        ApplyTransformToVisuals(offsetX, offsetY);
                    } else if (GeometryVisual is not null) {
                        _originalSize = new Size(Width, Height);
                    }
                }
            }
        }

        /// <summary>
        /// The rotation visual is left out. AdjustRotationManipulatorToCenter positions it
        /// separately around the 3D origin.
        /// </summary>
        private void ApplyTransformToVisuals(double offsetX, double offsetY) {
            var transform = new TranslateTransform(offsetX, offsetY);
            GeometryVisual.Transform = transform;
            ResizingVisual.Transform = transform;
            InvisibleLineVisual.Transform = transform;
            VisibleLineVisual.Transform = transform;
            // Each applied transform is recorded as the expanded or folded viewport, depending on
            // the content's current state.
            RecordViewportSize(GeometryVisual.Viewport.Size);
        }

        private void SetGeometryVisualViewportSize(Size size) {
            GeometryVisual.Viewport = new Rect(new Point(), size);
        }

        private void AdjustRotationManipulatorToCenter() {
            var manipulationCenter = CalculateManipulationCenter();
            // The translation moves the manipulator's bounds centre onto the projected origin. For
            // example, with the origin at (150, 120) and the manipulator centre at (250, 250), the
            // translation is (-100, -130).
            var manipulatorCenter = RotationVisual.DescendantBounds.Center();
            double diffX = manipulationCenter.X - manipulatorCenter.X;
            double diffY = manipulationCenter.Y - manipulatorCenter.Y;
            RotationVisual.Transform = new TranslateTransform(diffX, diffY);
        }

        private void AdjustResizingManipulatorSize() {
            if (Content is not null && ResizingVisual.Children.Contains(_resizing)) {
                // Only acts when the resizing manipulator is attached. It mirrors the content's
                // current 3D size onto the box.
                _resizing.Size = Content.GeometrySize;
                _resizing.ApplySizeToManipulators();
            }
        }

        private void KeepResizingManipulatorSpecifiedThickness() {
            // This keeps manipulator strokes the same visual weight whatever the viewport size.
            // For example, at viewport width 500 the scale is 0.5, so thickness becomes 0.03 and
            // radius 0.14.
            double scale = ResizingVisual.Viewport.Width / DefaultViewportSize.Width;
            _resizing.Thickness = DefaultResizingThickness / scale;
            _resizing.Radius = DefaultResizingRadius / scale;
        }

        private bool ApplyManipulationToViewport3D() {
            // Depends on _oldContentBounds set by BeginManipulating. Changes within 1e-5 of a
            // factor of 1 count as no change.
            double scaleX = Content.Bounds.Width / _oldContentBounds.Width;
            double scaleY = Content.Bounds.Height / _oldContentBounds.Height;
            if (Nearly.Equals(scaleX, 1, 0.00001) && Nearly.Equals(scaleY, 1, 0.00001)) {
                return false;
            }
            // Only the part inside the line thickness is scaled. For example, with Width 110,
            // thickness 10 and content width going from 50 to 75: (110 - 10) * 1.5 + 10 = 160.
            Width = (Width - Content.LineThickness) * scaleX + Content.LineThickness;
            Height = (Height - Content.LineThickness) * scaleY + Content.LineThickness;
            return true;
        }

        private void RecordViewportSize(Size viewportSize) {
            if (Content.IsExpanding) {
                _expandedViewport = new Rect((Point)GetVisualOffset(), viewportSize);
            } else {
                // Only folded fits update _foldedSize, so OnFolded can later restore the size the
                // control had before expanding.
                _foldedSize = new Size(Width, Height);
                _foldedViewport = new Rect((Point)GetVisualOffset(), viewportSize);
            }
        }

        private Point CalculateManipulationCenter() {
            // The 3D origin is used as the manipulation centre and as the anchor for the rotation
            // manipulator.
            return PointToViewport3D(new Point3D(0, 0, 0));
        }

        private Point PointToViewport3D(Point3D point) {
            // The point is projected by the content, then shifted by the geometry visual's
            // translation, which gives coordinates in this control's space.
            var result = Content.VisualToScreen(point);
            var transform = GeometryVisual.Transform;
            if (transform != null) {
                result = transform.Transform(result);
            }
            return result;
        }

        private void OnVisualBoundsChanged(object sender, ValueChangeEventArgs<Rect> e) {
            // During a drag, refitting is left to EndManipulating.
            if (!_isManipulating) {
                if (ClipToBounds) {
                    AdjustContentToFitViewport3D(new Size(Width, Height));
                } else {
                    double thickness = Content.LineThickness;
                    Size geometrySize = Content.GeometryBuilder.CalculatePositionBounds().Size;
                    AdjustContentToFitViewport3D(new Size(geometrySize.Width + thickness, geometrySize.Height + thickness));
                }
                AdjustResizingManipulatorSize();
                AdjustRotationManipulatorToCenter();
            }
        }

        private void OnVisualOnLinesUpdated(IEnumerable<Line3DProjection> lines) {
            UpdateProjectionLines();
        }

        private void OnContentChanged(DependencyPropertyChangedEventArgs args) {
            UpdateContent(args.OldValue as GeometryVisual3D, args.NewValue as GeometryVisual3D);
        }

        private void OnExpanding(object sender, ExpandEventArgs e) {
            // The event's 3D centre is converted to control coordinates before subscribers see it.
            // Ambient light is added for the whole expanded state.
            e.Center = PointToViewport3D(e.Center3D);
            Expanding?.Invoke(this, e);
            AddAmbientLight();
        }

        private void OnExpanded(object sender, ExpandEventArgs e) {
            var bounds = Content.ExpandedBounds;
            Size size = bounds.Size;
            // The expanded bounds plus one line thickness become the fit target. The event is
            // raised only if the measured width and the resulting Height aren't NaN.
            Size newSize = new(size.Width + Content.LineThickness, size.Height + Content.LineThickness);
            AdjustContentToFitViewport3D(newSize);
            if (!double.IsNaN(size.Width) && !double.IsNaN(Height)) {
                e.Center = PointToViewport3D(e.Center3D);
                Expanded?.Invoke(this, e);
            }
        }

        private void OnFolding(object sender, FoldEventArgs e) {
            e.Center = PointToViewport3D(e.Center3D);
            Folding?.Invoke(this, e);
        }

        private void OnFolded(object sender, FoldEventArgs e) {
            bool work = false;
            // The size recorded by the last folded fit is restored if there is one. Otherwise the
            // vertex bounds plus one line thickness are used, and if those are NaN, no refit or
            // event happens.
            if (_foldedSize != default) {
                Width = _foldedSize.Width;
                Height = _foldedSize.Height;
                work = true;
            } else {
                var vertexsBounds = Content.GeometryBuilder.CalculateVertexBounds();
                if (!MathHelper.HasAnyNaN(vertexsBounds)) {
                    Width = vertexsBounds.Width + Content.LineThickness;
                    Height = vertexsBounds.Height + Content.LineThickness;
                    work = true;
                }
            }
            if (work) {
                AdjustContentToFitViewport3D(new Size(Width, Height));
                e.Center = PointToViewport3D(e.Center3D);
                Folded?.Invoke(this, e);
            }
            // Clearing the expanded viewport, and removing the ambient light, happens on every
            // fold, whether or not the Folded event was raised.
            _expandedViewport = new();
            RemoveAmbientLight();
        }

        private void OnIsOrthogonalChanged() {
            InitializeCamera();
        }

        private void OnManipulatorVisibleChanged() {
            InitializeManipulators();
            // Clipping is turned off while any manipulator is visible, so its handles can extend
            // past the control's edges.
            ClipToBounds = !HasAnyManipulator();
        }

        private void OnResizingSizeChanged(object sender, ValueChangeEventArgs<Size3D> e) {
            // Pushes the manipulator's new 3D size into the content. Because _isManipulating is
            // set during the drag, any resulting bounds change doesn't refit the control until the
            // drag ends.
            Content.GeometrySize = e.NewValue;
        }

        private void OnRotationStarted(object sender, EventArgs e) {
            OnManipulationStarted();
        }

        private void OnRotationCompleted(object sender, EventArgs e) {
            OnManipulationCompleted();
        }

        private void OnResizingStarted(object sender, EventArgs e) {
            OnManipulationStarted();
        }

        private void OnResizingCompleted(object sender, EventArgs e) {
            // The content is refreshed with visibility before EndManipulating redraws the
            // projection lines.
            Geometry3DHelper.ForceToUpdateWithVisibility(Content);
            OnManipulationCompleted();
        }

        /// <summary>
        /// Both manipulators share this path, so rotation and resizing drags go through the same
        /// begin and end steps.
        /// </summary>
        private void OnManipulationStarted() {
            BeginManipulating();
            ManipulatorCenter = CalculateManipulationCenter();
            ManipulationStarted?.Invoke(this, new Manipulation3DEventArgs {
            });
        }

        private void OnManipulationCompleted() {
            EndManipulating();
            ManipulatorCenter = CalculateManipulationCenter();
            ManipulationCompleted?.Invoke(this, new Manipulation3DEventArgs {
            });
        }

        private void OnManipulationDelta(object sender, EventArgs e) {
            // Live rendering is set again on every delta, not only when the drag starts.
            Content.IsLiveRendering = true;
            ManipulationDelta?.Invoke(this, new Manipulation3DEventArgs {
            });
        }

        /// <summary>
        /// Clipping toggles and arrange-time refitting both depend on this test.
        /// </summary>
        private bool HasAnyManipulator() => IsResizingManipulatorVisible || IsRotationManipulatorVisible;

        private void AddAmbientLight() {
            // The Contains checks let repeated expand or fold callbacks add or remove the light
            // only once.
            if (!_lights.Contains(_ambientLight)) {
                _lights.Add(_ambientLight);
            }
        }

        private void RemoveAmbientLight() {
            if (_lights.Contains(_ambientLight)) {
                _lights.Remove(_ambientLight);
            }
        }

    }
}
