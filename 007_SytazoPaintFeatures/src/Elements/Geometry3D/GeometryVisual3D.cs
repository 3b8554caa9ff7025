/*
 * Builds a WPF 3D visual from a GeometryBuilder by splitting its output into four Model3DGroup
 * layers: edges, outlines, back surfaces and surfaces. It also keeps per-surface fill settings in
 * SurfaceBrushes and per-line-group brushes in LineBrushes. Most dependency-property callbacks
 * lead to UpdateGeometryAndBounds, which rebuilds surfaces, planes and lines in that order and
 * then reports bounds. While IsExpanding is true, lines become 3D edge and outline models with
 * materials. Otherwise they are kept as projected 2D segments in Lines and announced through
 * LinesUpdated for drawing elsewhere. A surface's position in Surfaces.Children is its index into
 * SurfaceBrushes and BackSurfaces.Children, with the attached SurfaceId as a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;
using Brush = System.Windows.Media.Brush;
using Point = System.Windows.Point;
using ImageBrush = System.Windows.Media.ImageBrush;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    ///    三维几何体可视元素。
    /// </summary>
    public abstract class GeometryVisual3D : RenderingModelVisual3D
    {
        #region SmoothnessProperty

        /// <summary>
        /// Default 100. A change triggers an unforced rebuild, so it has no effect while
        /// IsExpanding or IsExpanded is true until a later rebuild happens.
        /// </summary>
        public static readonly DependencyProperty SmoothnessProperty =
            DependencyProperty.Register(
                nameof(Smoothness),
                typeof(int),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    100,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateGeometryAndBounds();
                    }));

        #endregion SmoothnessProperty

        #region LineThicknessProperty

        /// <summary>
        /// Rebuilds only the lines, not the surfaces. The thickness reaches the builder only in
        /// expanding mode, through ToEdges and ToOutlines; ToLines takes no thickness.
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register(
                nameof(LineThickness),
                typeof(double),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    2.0,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateLinesAndBounds();
                    }));

        #endregion

        #region LineBrushProperty

        /// <summary>
        /// Passing true as the first argument clears LineBrushes and gives every current line group
        /// the new brush, so any per-group colours set by FillLine are lost.
        /// </summary>
        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.Register(
                nameof(LineBrush),
                typeof(Brush),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    Brushes.Black,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateLinesBrush(true, true);
                    }));

        #endregion

        #region LineBrushesProperty

        /// <summary>
        /// Keeps the existing entries and only adds LineBrush for group ids that are missing, then
        /// raises LinesUpdated. When UpdateLinesBrush replaces a null value with an empty
        /// dictionary, this callback runs once more, re-entrantly.
        /// </summary>
        public static readonly DependencyProperty LineBrushesProperty =
            DependencyProperty.Register(
                nameof(LineBrushes),
                typeof(IDictionary<int, Brush>),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    null,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateLinesBrush(false, true);
                    }));

        #endregion

        #region SurfaceBrushesProperty

        /// <summary>
        /// Re-applies every entry by index to the current surface models; ApplyFillBrushToSurfaces
        /// pads a short list with transparent entries.
        /// </summary>
        public static readonly DependencyProperty SurfaceBrushesProperty =
            DependencyProperty.Register(
                nameof(SurfaceBrushes),
                typeof(IList<SurfaceInfo>),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    null,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.ApplyFillBrushToSurfaces();
                    }));

        #endregion

        #region IsSurfaceVisibleProperty

        /// <summary>
        /// When false, UpdateSurfaces leaves both Surfaces and BackSurfaces empty, but
        /// SurfaceBrushes is kept for the next time surfaces are shown.
        /// </summary>
        public static readonly DependencyProperty IsSurfaceVisibleProperty =
            DependencyProperty.Register(
                nameof(IsSurfaceVisible),
                typeof(bool),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    true,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateGeometryAndBounds();
                    }));

        #endregion

        #region IsLineVisibleProperty

        /// <summary>
        /// When false, the rebuild leaves Edges, Outlines and Lines empty, and
        /// OnCompositionTargetRendering and ForceToUpdate stop polling the builder.
        /// </summary>
        public static readonly DependencyProperty IsLineVisibleProperty =
            DependencyProperty.Register(
                nameof(IsLineVisible),
                typeof(bool),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    true,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateGeometryAndBounds();
                    }));

        #endregion

        #region IsLineVisibilitySensitiveProperty

        /// <summary>
        /// Only forwards the flag to the current builder and does not rebuild; the GeometryBuilder
        /// setter copies the flag onto any later builder.
        /// </summary>
        public static readonly DependencyProperty IsLineVisibilitySensitiveProperty =
            DependencyProperty.Register(
                nameof(IsLineVisibilitySensitive),
                typeof(bool),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    true,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateVisibilitySensitive();
                    }));

        #endregion

        #region IsExpandingProperty

        /// <summary>
        /// Forces a rebuild even while IsExpanded is true, because this flag decides between 3D
        /// edge and outline models and projected lines, and whether back-surface copies are built
        /// at all.
        /// </summary>
        public static readonly DependencyProperty IsExpandingProperty =
            DependencyProperty.Register(
                nameof(IsExpanding),
                typeof(bool),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    false,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.UpdateGeometryAndBounds(true);
                    }));

        #endregion

        #region IsExpandedProperty

        /// <summary>
        /// Does not rebuild; it only recomputes ExpandedBounds and expects a builder to be set.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(
                nameof(IsExpanded),
                typeof(bool),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    false,
                    (o, _) =>
                    {
                        var visual3D = (GeometryVisual3D)o;
                        visual3D.OnExpanded();
                    }));

        #endregion

        #region SurfaceIdProperty

        /// <summary>
        /// Attached to surface models; the default of -1 makes GetSurfaceIndex return -1 for models
        /// that were never tagged through SetSurfaceId.
        /// </summary>
        protected static readonly DependencyProperty SurfaceIdProperty =
            DependencyProperty.RegisterAttached(
                "SurfaceId",
                typeof(int),
                typeof(GeometryVisual3D),
                new PropertyMetadata(
                    -1)
            );

        #endregion

        #region GeometryModelProperty

        protected GeometryVisual3D()
        {
            // Lines and Planes are exposed as IEnumerable but created as lists, because
            // UpdateLines and UpdatePlanes cast them back to IList and List to refill them in
            // place.
            Lines = new List<Line3DProjection>();
            Planes = new System.Collections.Generic.List<Plane3DProjection>();
            Surfaces = new System.Windows.Media.Media3D.Model3DGroup();
            Edges = new System.Windows.Media.Media3D.Model3DGroup();
            Outlines = new System.Windows.Media.Media3D.Model3DGroup();
            BackSurfaces = new System.Windows.Media.Media3D.Model3DGroup();
            // Each layer group is created once and later only has its children cleared and
            // refilled, so Content never needs to be reassigned.
            Content = new System.Windows.Media.Media3D.Model3DGroup
            {
                Children = new System.Windows.Media.Media3D.Model3DCollection
                {
                    Edges,
                    Outlines,
                    BackSurfaces,
                    Surfaces
                }
            };
        }

        /// <summary>
        /// Front surface models. Each child is either one GeometryModel3D or a Model3DGroup of
        /// them, and its position matches the entry with the same index in SurfaceBrushes.
        /// </summary>
        public System.Windows.Media.Media3D.Model3DGroup Surfaces { get; }

        public System.Windows.Media.Media3D.Model3DGroup Edges { get; }

        public System.Windows.Media.Media3D.Model3DGroup Outlines { get; }

        /// <summary>
        /// A second copy of the surfaces, built only when not expanding. FillBackSurface sets
        /// Material to null and fills only BackMaterial on it.
        /// </summary>
        public System.Windows.Media.Media3D.Model3DGroup BackSurfaces { get; }

        #endregion

        #region Properties

        public abstract Size3D GeometrySize { get; set; }

        public int Smoothness
        {
            get => (int)GetValue(SmoothnessProperty);
            set => SetValue(SmoothnessProperty, value);
        }

        public double LineThickness
        {
            get => (double)GetValue(LineThicknessProperty);
            set => SetValue(LineThicknessProperty, value);
        }

        public Brush LineBrush
        {
            get => (Brush)GetValue(LineBrushProperty);
            set => SetValue(LineBrushProperty, value);
        }

        public IDictionary<int, Brush> LineBrushes
        {
            get => (IDictionary<int, Brush>)GetValue(LineBrushesProperty);
            set => SetValue(LineBrushesProperty, value);
        }

        public IList<SurfaceInfo> SurfaceBrushes
        {
            get => (IList<SurfaceInfo>)GetValue(SurfaceBrushesProperty);
            set => SetValue(SurfaceBrushesProperty, value);
        }

        public bool IsLineVisible
        {
            get => (bool)GetValue(IsLineVisibleProperty);
            set => SetValue(IsLineVisibleProperty, value);
        }

        public bool IsLineVisibilitySensitive
        {
            get => (bool)GetValue(IsLineVisibilitySensitiveProperty);
            set => SetValue(IsLineVisibilitySensitiveProperty, value);
        }

        public bool IsSurfaceVisible
        {
            get => (bool)GetValue(IsSurfaceVisibleProperty);
            set => SetValue(IsSurfaceVisibleProperty, value);
        }

        public bool IsExpanding
        {
            get => (bool)GetValue(IsExpandingProperty);
            set => SetValue(IsExpandingProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public GeometryBuilder GeometryBuilder
        {
            get => _builder;
            protected set
            {
                if (_builder == value)
                {
                    return;
                }

                // The builder's line-visibility flags are copied before the swap and applied to
                // the new builder, so hidden lines stay hidden when the geometry is rebuilt with
                // another builder.
                IList<bool> visibles = null;
                if (_builder != null)
                {
                    visibles = _builder.DeepCloneVisibiles();
                }
                _builder = value;
                _builder.IsVisibilitySensitive = IsLineVisibilitySensitive;
                if (visibles != null)
                {
                    _builder.ApplyVisibiles(visibles);
                }

                // This rebuild is unforced, so a swap made while IsExpanding or IsExpanded is true
                // does not refresh the models.
                UpdateGeometryAndBounds(false);
            }
        }

        /// <summary>
        /// Changed only through OnBoundsChanged, which raises BoundsChanged when the value actually
        /// differs.
        /// </summary>
        public Rect Bounds { get; private set; }

        /// <summary>
        /// Set only when IsExpanded changes, from the builder's vertex bounds.
        /// </summary>
        public Rect ExpandedBounds { get; private set; }

        #endregion

        #region Events

        public event ValueChangedEventHandler<Rect> BoundsChanged;

        /// <summary>
        /// Receives the projected lines from Lines. It is raised after each line rebuild, after
        /// brush changes that request it, and after FillLine.
        /// </summary>
        public event Action<IEnumerable<Line3DProjection>> LinesUpdated;

        #endregion

        #region Private Fields

        private GeometryBuilder _builder;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Filled only outside expanding mode; while IsExpanding is true it stays empty and the
        /// lines exist only as models in Edges and Outlines.
        /// </summary>
        public IEnumerable<Line3DProjection> Lines { get; }

        public IEnumerable<Plane3DProjection> Planes { get; }

        /// <inheritdoc />
        protected override void OnCompositionTargetRendering()
        {
            // Polls the builder with Update(false) and rebuilds only when Update reports a change;
            // nothing is polled while lines are hidden or no builder is set.
            if (!IsLineVisible)
            {
                return;
            }
            if (GeometryBuilder == null)
            {
                return;
            }

            if (GeometryBuilder.Update(false))
            {
                UpdateGeometryAndBounds(false);
            }
        }

        /// <summary>
        /// Delegates to the builder, so a builder must be set.
        /// </summary>
        public System.Windows.Point VisualToScreen(Point3D point)
        {
            return GeometryBuilder.TransformToScreen(point);
        }

        public bool FillLine(Brush brush, Point point, float tolerance = 15f)
        {
            // On a hit, the brush is stored for the line's GroupFlag, so every line in that group
            // takes the colour. Only LinesUpdated is raised; the 3D edge materials are not changed
            // here.
            var line = HitLine(point, tolerance);
            if (line.HasValue)
            {
                LineBrushes[line.Value.GroupFlag] = brush;

                OnLinesUpdated();
                return true;
            }

            return false;
        }

        public bool FillLine(Brush brush, Line3DProjection line)
        {
            // The line must compare equal to an entry in the current Lines, so a line taken from
            // an earlier rebuild that matches no current entry is rejected.
            if (Lines.Contains(line))
            {
                LineBrushes[line.GroupFlag] = brush;

                OnLinesUpdated();
                return true;
            }

            return false;
        }

        /// <summary>
        ///     给表面上填充背景色
        /// </summary>
        public bool FillSurface(Brush brush, Point point)
        {
            // Sets the colour and drops the texture, but leaves TextFill and ImageFill unchanged.
            // The index must fall within SurfaceBrushes. The back copy is updated only if it
            // exists, which is never the case in expanding mode.
            var hit = HitSurface(point);
            if (hit == null)
            {
                return false;
            }

            int id = GetSurfaceIndex(hit);
            if (id >= 0 && SurfaceBrushes.Count > id)
            {
                SurfaceBrushes[id].ColorFill = brush;
                SurfaceBrushes[id].Texture = null;
                FillSurface(id);
                if (BackSurfaces.Children.Count > id)
                {
                    FillBackSurface(id);
                }
                return true;
            }

            return false;
        }

        public bool FillSurface(Brush brush, Model3D surface)
        {
            if (surface == null)
            {
                return false;
            }

            // Unlike the point-based overload, this one also clears TextFill and ImageFill, so
            // only the colour remains.
            int id = GetSurfaceIndex(surface);
            if (id >= 0 && SurfaceBrushes.Count > id)
            {
                SurfaceBrushes[id].ColorFill = brush;
                SurfaceBrushes[id].TextFill = null;
                SurfaceBrushes[id].ImageFill = null;
                SurfaceBrushes[id].Texture = null;
                FillSurface(id);
                if (id < BackSurfaces.Children.Count)
                {
                    FillBackSurface(id);
                }
                return true;
            }

            return false;
        }

        public bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface)
        {
            if (surface == null)
            {
                return false;
            }

            int id = GetSurfaceIndex(surface);
            if (id >= 0 && SurfaceBrushes.Count > id)
            {
                // Replaces the whole entry, so texture, text and image settings all come from
                // surfaceInfo.
                SurfaceBrushes[id] = surfaceInfo;
                FillSurface(id);
                if (id < BackSurfaces.Children.Count)
                {
                    FillBackSurface(id);
                }
                return true;
            }

            return false;
        }

        public void ClearSurface(Model3D surface)
        {
            if (surface != null)
            {
                // Only the models are made transparent; SurfaceBrushes is not changed, so the next
                // ApplyFillBrushToSurfaces or rebuild restores the fill.
                int id = GetSurfaceIndex(surface);
                if (id >= 0 && id < Surfaces.Children.Count)
                {
                    ClearSurface(id);
                }
            }
        }

        public void ForceToUpdate()
        {
            if (IsLineVisible == false)
            {
                return;
            }
            if (this.GeometryBuilder == null)
            {
                return;
            }

            // Same steps as OnCompositionTargetRendering, but Update(true) asks the builder to
            // refresh even if it sees no change.
            var forceToUpdate = true;
            if (GeometryBuilder.Update(forceToUpdate))
            {
                UpdateGeometryAndBounds(false);
            }
        }

        public Line3DProjection? HitLine(Point point, float tolerance = 15f)
        {
            var viewport = Visual3DHelper.GetViewport3D(this);
            if (viewport == null)
            {
                return null;
            }

            // The incoming point is in the coordinates of the viewport's parent. It is translated
            // into the viewport and then shifted by the viewport's visual offset so it can be
            // compared with the projected Start and End.
            var parent = viewport.Parent as UIElement;
            if (parent != null)
            {
                point = parent.TranslatePoint(point, viewport);
            }
            point -= ((GeometryViewport3D)viewport).GetVisualOffset();

            // Returns the first visible line, in Lines order, that lies within tolerance of the
            // point (15 by default); hidden lines are never hit.
            foreach (var line in Lines.Where(x => x.IsVisible))
            {
                if (MathHelper.IsPointOnLine(line.Start, line.End, point, tolerance))
                {
                    return line;
                }
            }

            return null;
        }

        public System.Windows.Media.Media3D.Model3D HitSurface(Point point)
        {
            var viewport = Visual3DHelper.GetViewport3D(this);
            if (viewport == null)
            {
                return null;
            }

            var parent = viewport.Parent as UIElement;
            if (parent != null)
            {
                point = parent.TranslatePoint(point, viewport);
            }

            // Only the nearest hit is examined, so a ray that first meets an edge, an outline or a
            // back-surface model gives null.
            var hit = VisualTreeHelper.HitTest(viewport, point);
            var result = hit as RayHitTestResult;
            if (result?.ModelHit is GeometryModel3D model)
            {
                // The result is always the top-level child of Surfaces, either the model itself or
                // the group that holds it, so its index lines up with SurfaceBrushes.
                int id = Surfaces.Children.IndexOf(model);
                if (id >= 0)
                {
                    return Surfaces.Children[id] as GeometryModel3D;
                }

                foreach (var model3DGroup in Surfaces.Children.OfType<Model3DGroup>())
                {
                    if (model3DGroup.Children.Contains(model))
                    {
                        return model3DGroup;
                    }
                }
            }

            return null;
        }

        public int GetSurfaceIndex(Model3D surface)
        {
            // Direct children resolve by position; any other model falls back to its attached
            // SurfaceId, which is -1 unless a subclass tagged it.
            var id = Surfaces.Children.IndexOf(surface);
            if (id < 0)
            {
                id = GetSurfaceId(surface);
            }

            return id;
        }

        /// <summary>
        /// The source's LineBrush must be non-null. LineBrushes is not copied, so the clone starts
        /// with default line colours. The list is filled before it is assigned, so the property
        /// callback applies the cloned entries.
        /// </summary>
        public virtual GeometryVisual3D DeepClone()
        {
            // IsSurfaceVisible, IsExpanding and IsExpanded are not copied here, so the clone keeps
            // whatever InnerDeepClone gives it.
            var visual = InnerDeepClone();
            visual.Smoothness = Smoothness;
            visual.LineThickness = LineThickness;
            visual.LineBrush = LineBrush.Clone();
            visual.IsLineVisible = IsLineVisible;
            visual.IsLineVisibilitySensitive = IsLineVisibilitySensitive;
            if (SurfaceBrushes != null)
            {
                var surfaceBrushes = new List<SurfaceInfo>(SurfaceBrushes.Count);
                foreach (var surface in SurfaceBrushes)
                {
                    surfaceBrushes.Add(surface.DeepClone());
                }
                visual.SurfaceBrushes = surfaceBrushes;
                visual.ApplyFillBrushToSurfaces();
            }
            return visual;
        }

        protected abstract GeometryVisual3D InnerDeepClone();

        /// <summary>
        /// In non-expanding mode UpdateSurfaces calls this twice, so it must return new model
        /// instances each time; otherwise setting Material to null on the back copy would also
        /// blank the front.
        /// </summary>
        protected virtual System.Windows.Media.Media3D.Model3DGroup GetSurfaces()
        {
            return GeometryBuilder.ToSurfaces();
        }

        /// <summary>
        /// Used only when an entry has a Texture. isBack tells the front surface from the back
        /// copy, and the base version returns an empty collection.
        /// </summary>
        protected virtual PointCollection CalculateTextureCoordinates(int surfaceId, bool isBack)
        {
            return new PointCollection();
        }

        /// <summary>
        /// Corner order (0,0), (0,1), (1,1), (1,0), matching a four-vertex mesh whose vertices
        /// follow that order.
        /// </summary>
        protected PointCollection GetRectTextureCoordinates()
        {
            return new PointCollection
            {
                new Point(0, 0),
                new Point(0, 1),
                new Point(1, 1),
                new Point(1, 0),
            };
        }

        /// <summary>
        /// The centre (0.5, 0.5) comes first, for a mesh whose first vertex is the centre, and each
        /// point maps X and Z from [-radius, radius] to [0, 1]. For example, with radius 2, point
        /// (2,0,0) gives (1, 0.5) and point (0,0,-2) gives (0.5, 0).
        /// </summary>
        protected PointCollection GetCircleTextureCoordinates(IList<Point3D> points, double radius)
        {
            var coordinates = new PointCollection
            {
                new Point(0.5, 0.5)
            };
            foreach (var p in points)
            {
                coordinates.Add(new Point(0.5 + p.X / (2 * radius), 0.5 + p.Z / (2 * radius)));
            }

            return coordinates;
        }

        #endregion Protected Methods

        #region Private Methods

        private void OnLinesUpdated(IEnumerable<Line3DProjection> lines = null)
        {
            // A null argument means the current Lines collection is sent.
            LinesUpdated?.Invoke(lines ?? Lines);
        }

        /// <summary>
        /// Always clears all three line stores first, so switching modes never leaves lines from
        /// the other mode behind. Brushes are applied without an event, and then one LinesUpdated
        /// is raised.
        /// </summary>
        private void UpdateLines()
        {
            Edges.Children.Clear();
            Outlines.Children.Clear();
            var lines = (IList<Line3DProjection>)Lines;
            lines.Clear();
            if (GeometryBuilder != null && IsLineVisible)
            {
                if (IsExpanding)
                {
                    foreach (var child in GeometryBuilder.ToEdges(LineThickness).Children)
                    {
                        Edges.Children.Add(child);
                    }
                    foreach (var child in GeometryBuilder.ToOutlines(LineThickness, 3).Children)
                    {
                        Outlines.Children.Add(child);
                    }
                }
                else
                {
                    foreach (var line in GeometryBuilder.ToLines())
                    {
                        lines.Add(line);
                    }
                }
            }

            UpdateLinesBrush();
            OnLinesUpdated();
        }

        private void UpdateLinesBrush(bool toUseDefault = false, bool toTriggerEvent = false)
        {
            // Assigning here fires the LineBrushes callback, which re-enters this method once with
            // the new dictionary before this call continues.
            if (LineBrushes == null)
            {
                LineBrushes = new Dictionary<int, Brush>();
            }
            if (IsExpanding)
            {
                ApplyLineBrushToEdgesAndOutlines(toUseDefault);
            }
            else
            {
                ApplyLineBrushToLines(toUseDefault, toTriggerEvent);
            }
        }

        /// <summary>
        /// Front surfaces are always rebuilt when visible; back copies are built only outside
        /// expanding mode. Fills are applied only when surfaces exist, so a hidden state leaves
        /// SurfaceBrushes unchanged.
        /// </summary>
        private void UpdateSurfaces()
        {
            Surfaces.Children.Clear();
            BackSurfaces.Children.Clear();

            if (GeometryBuilder != null && IsSurfaceVisible)
            {
                foreach (var child in GetSurfaces().Children)
                {
                    Surfaces.Children.Add(child);
                }

                if (!IsExpanding)
                {
                    foreach (var child in GetSurfaces().Children)
                    {
                        BackSurfaces.Children.Add(child);
                    }
                }
                ApplyFillBrushToSurfaces();
            }
        }

        private void UpdatePlanes()
        {
            // Planes are rebuilt whenever a builder exists, regardless of surface or line
            // visibility.
            var planes = (List<Plane3DProjection>)Planes;
            planes.Clear();

            if (GeometryBuilder != null)
            {
                foreach (var line in GeometryBuilder.ToPlanes())
                {
                    planes.Add(line);
                }
            }
        }

        private void UpdateVisibilitySensitive()
        {
            if (_builder != null)
            {
                _builder.IsVisibilitySensitive = IsLineVisibilitySensitive;
            }
        }

        private void UpdateLinesAndBounds()
        {
            UpdateLines();
            if (GeometryBuilder != null)
            {
                OnBoundsChanged(GeometryBuilder.Bounds, GeometryBuilder.Bounds);
            }
        }

        private void UpdateGeometryAndBounds(bool forceToUpdate = false)
        {
            // Continues only when forced, or when both IsExpanding and IsExpanded are false.
            if (!(forceToUpdate || !IsExpanding && !IsExpanded))
            {
                return;
            }
            // Surfaces, planes and lines are always rebuilt together, and bounds are reported only
            // after all three.
            UpdateSurfaces();
            UpdatePlanes();
            UpdateLines();

            if (GeometryBuilder != null)
            {
                OnBoundsChanged(GeometryBuilder.Bounds);
            }
        }

        private void OnBoundsChanged(Rect newBounds, Rect? oldBounds = null)
        {
            // Without an explicit old value, the stored Bounds is used. For example, with Bounds
            // (0,0,10,10) and new bounds (0,0,12,10), Bounds is updated and the event carries both
            // values; equal values do nothing.
            if (oldBounds == null)
            {
                oldBounds = Bounds;
            }
            if (oldBounds.Value != newBounds)
            {
                Bounds = newBounds;
                BoundsChanged?.Invoke(this, new ValueChangeEventArgs<Rect>(oldBounds.Value, newBounds));
            }
        }

        private void OnExpanded()
        {
            ExpandedBounds = GeometryBuilder.CalculateVertexBounds();
        }

        private void ApplyLineBrushToLines(bool toUseDefault = false, bool toTriggerEvent = false)
        {
            // Brushes are keyed by distinct GroupFlag, so lines in the same group share one
            // colour.
            var ids = Lines.Select(x => x.GroupFlag).Distinct().ToArray();
            if (toUseDefault)
            {
                LineBrushes.Clear();
                foreach (var id in ids)
                {
                    LineBrushes.Add(id, LineBrush);
                }
            }
            else
            {
                // The pass that adds missing ids runs only when the dictionary has fewer entries
                // than there are distinct groups in Lines.
                if (LineBrushes.Count < ids.Length)
                {
                    foreach (var id in from x in ids where !LineBrushes.ContainsKey(x) select x)
                    {
                        LineBrushes.Add(id, LineBrush);
                    }
                }
            }

            if (toTriggerEvent)
            {
                OnLinesUpdated(null);
            }
        }

        private void ApplyLineBrushToEdgesAndOutlines(bool toUserDefault = false)
        {
            // The default path builds one material from LineBrush and shares it across all models,
            // then records each model's group id with LineBrush so LineBrushes again matches the
            // models.
            if (toUserDefault)
            {
                var material = new DiffuseMaterial(LineBrush);
                LineBrushes.Clear();
                ApplyLineBrushToEdgesAndOutlines(model => material, model =>
                {
                    int groupId = LineModel3DBuilder.GetGroupId(model);
                    if (!LineBrushes.ContainsKey(groupId))
                    {
                        LineBrushes.Add(groupId, LineBrush);
                    }
                });
            }
            else
            {
                // Each model gets a material from its group's stored brush, or from LineBrush if
                // the group is missing; LineBrushes is not changed on this path.
                ApplyLineBrushToEdgesAndOutlines(model =>
                {
                    int groupId = LineModel3DBuilder.GetGroupId(model);
                    if (LineBrushes.ContainsKey(groupId))
                    {
                        return new DiffuseMaterial(LineBrushes[groupId]);
                    }
                    return new DiffuseMaterial(LineBrush);
                }, _ => { });
            }
        }

        /// <summary>
        /// Every child of Edges and Outlines is cast to Model3DGroup by the foreach. getMaterial is
        /// called twice per model, so the per-group path creates two separate materials, while the
        /// default path passes the same shared one twice.
        /// </summary>
        private void ApplyLineBrushToEdgesAndOutlines(Func<GeometryModel3D, Material> getMaterial, Action<GeometryModel3D> additionalAction)
        {
            foreach (Model3DGroup modelGroup in Edges.Children)
            {
                foreach (var child in modelGroup.Children)
                {
                    if (child is GeometryModel3D model)
                    {
                        GeometryBuilder?.ApplyMaterialToLine(model, getMaterial(model), getMaterial(model));
                        additionalAction(model);
                    }
                }
            }

            foreach (Model3DGroup modelGroup in Outlines.Children)
            {
                foreach (var child in modelGroup.Children)
                {
                    if (child is GeometryModel3D model)
                    {
                        GeometryBuilder?.ApplyMaterialToLine(model, getMaterial(model), getMaterial(model));
                        additionalAction(model);
                    }
                }
            }
        }

        /// <summary>
        /// 将填充的画刷填充到表面上
        /// </summary>
        private void ApplyFillBrushToSurfaces()
        {
            // Takes snapshots of both groups; in expanding mode BackSurfaces is empty, so only
            // front surfaces are filled.
            var surfaces = Surfaces.Children.ToArray();
            var backSurfaces = BackSurfaces.Children.ToArray();

            if (SurfaceBrushes == null)
            {
                var list = new List<SurfaceInfo>(surfaces.Length);
                // This assignment fires the SurfaceBrushes callback, which re-enters this method
                // once with the new list before padding continues here.
                SurfaceBrushes = list;
            }
            // Pads with transparent entries up to the surface count. For example, 6 surfaces and 4
            // entries get 2 transparent entries added; extra entries beyond the surface count are
            // kept but never applied.
            while (SurfaceBrushes.Count < surfaces.Length)
            {
                SurfaceBrushes.Add(
                        new SurfaceInfo
                        {
                            ColorFill = Brushes.Transparent,
                        }
                    );
            }

            for (int count = 0; count < SurfaceBrushes.Count; ++count)
            {
                if (count < surfaces.Length)
                {
                    FillSurface(count);
                }
                if (count < backSurfaces.Length)
                {
                    FillBackSurface(count);
                }
            }
        }

        private void ClearSurface(int id)
        {
            // Handles both shapes of a surface child: a single model, or a group whose
            // GeometryModel3D children are all cleared.
            var child = Surfaces.Children[id];
            GeometryModel3D model = child as GeometryModel3D;
            if (model != null)
            {
                model.Material = new System.Windows.Media.Media3D.DiffuseMaterial(Brushes.Transparent);
                model.BackMaterial = new System.Windows.Media.Media3D.DiffuseMaterial(Brushes.Transparent);
            }
            else
            {
                var modelGroup = child as Model3DGroup;
                if (modelGroup != null)
                {
                    modelGroup.Children.OfType<GeometryModel3D>().ForEach((e, i) =>
                    {
                        e.Material = new DiffuseMaterial(Brushes.Transparent);
                        e.BackMaterial = new DiffuseMaterial(Brushes.Transparent);
                    });
                }
            }
        }

        private void FillSurface(int id)
        {
            Brush background;
            var backgroundTexture = SurfaceBrushes[id].Texture;
            // A Texture takes precedence over ColorFill.
            background = backgroundTexture ?? SurfaceBrushes[id].ColorFill;
            var child = Surfaces.Children[id];
            if (child is GeometryModel3D model)
            {
                var fill = background.Clone();
                // The front uses the brush itself and the back a clone. BackMaterial is set only
                // while expanding, because otherwise the separate BackSurfaces copy draws the
                // inside.
                var material = new DiffuseMaterial(IsSurfaceVisible ? background : Brushes.Transparent);
                var backMaterial = new DiffuseMaterial(IsSurfaceVisible ? fill : Brushes.Transparent);
                model.Material = material;
                model.BackMaterial = IsExpanding ? backMaterial : null;
            }
            else if (child is Model3DGroup modelGroup)
            {
                var count = modelGroup.Children.Count;
                // Each group child gets its own clone. An ImageBrush is cut into equal vertical
                // slices from right to left: with 4 children, perWidth is 0.25, child 0 shows x
                // from 0.75 and child 3 shows x from 0.
                double perWidth = 1.0 / count;
                modelGroup.Children.OfType<GeometryModel3D>().ForEach((e, i) =>
                {
                    var fill = background.Clone();
                    if (fill is ImageBrush bb)
                    {
                        bb.Viewbox = new Rect(1 - (i + 1) * perWidth, 0, perWidth, 1);
                    }
                    var background2 = fill.Clone();
                    var material = new DiffuseMaterial(fill);
                    var backMaterial = new DiffuseMaterial(background2);
                    e.Material = material;
                    e.BackMaterial = IsExpanding ? backMaterial : null;
                });
            }

            // Texture coordinates are replaced only when a texture is used; colour fills leave the
            // mesh coordinates as they are.
            if (backgroundTexture != null)
            {
                SetSurfaceTextureCoordinates(child, CalculateTextureCoordinates(id, false));
            }
        }

        private void FillBackSurface(int id)
        {
            // Only single-model back copies are filled; a group child in BackSurfaces is left
            // untouched.
            if (BackSurfaces.Children[id] is GeometryModel3D model)
            {
                var backgroundTexture = SurfaceBrushes[id].Texture;
                Brush background = backgroundTexture ?? SurfaceBrushes[id].ColorFill;

                // Clearing Material leaves only the inner faces drawn on the back copy.
                model.Material = null;
                model.BackMaterial = new DiffuseMaterial(IsSurfaceVisible ? background : Brushes.Transparent);

                if (backgroundTexture != null)
                {
                    SetSurfaceTextureCoordinates(model, CalculateTextureCoordinates(id, true));
                }
            }
        }

        private void SetSurfaceTextureCoordinates(Model3D surface, PointCollection textureCoordinate)
        {
            if (surface == null)
            {
                throw new ArgumentNullException();
            }

            // The same coordinate collection is assigned to every mesh child of a group, and
            // children that are not meshes are skipped.
            var geometryModel = surface as GeometryModel3D;
            if (geometryModel?.Geometry is MeshGeometry3D mesh)
            {
                mesh.TextureCoordinates = textureCoordinate;
            }
            else
            {
                var modelGroup = surface as Model3DGroup;
                if (modelGroup != null)
                {
                    for (var count = 0; count < modelGroup.Children.Count(); ++count)
                    {
                        var geometry = modelGroup.Children[count] as GeometryModel3D;
                        if (geometry?.Geometry is MeshGeometry3D childMesh) childMesh.TextureCoordinates = textureCoordinate;
                    }
                }
            }
        }

        /// <summary>
        /// Lets subclasses tag models that are not direct children of Surfaces, so GetSurfaceIndex
        /// can still find their index.
        /// </summary>
        protected static void SetSurfaceId(DependencyObject element, int value)
        {
            element.SetValue(SurfaceIdProperty, value);
        }

        protected static int GetSurfaceId(DependencyObject element)
        {
            return (int)element.GetValue(SurfaceIdProperty);
        }

        #endregion Private Methods
    }
}
