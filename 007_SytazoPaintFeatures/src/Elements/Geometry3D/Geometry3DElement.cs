/*
 * Base for paint elements that show a 3D shape inside a GeometryViewport3D. It holds the shape's
 * size, edge thickness, edge brush and manipulation flags as dependency properties, and declares
 * abstract members for filling surfaces and lines. Expand and fold calls record an expand type,
 * which switches the permitted transforms, and then pass half the requested duration to the
 * viewport. Size and thickness changes reach subclasses through virtual hooks, and protected
 * raisers let subclasses fire the manipulation, expand and fold events.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// This static set matches what PermittedTransform returns while ExpandType is 0.
    /// </summary>
    [Transform(PermittedTransforms.Resizing | 
        PermittedTransforms.Translating2DInPlane |
        PermittedTransforms.AxleRotating2DInPlane)]
    public abstract class Geometry3DElement : Element, IPermittedTransform
    {
        /// <summary>
        /// Used in place of any size that has a NaN or infinite component; for example, (NaN, 1, 1)
        /// becomes (2, 2, 2).
        /// </summary>
        public static readonly Size3D DefaultGeometry3DSize = new Size3D(2, 2, 2);

        /// <summary>
        /// The change callback passes the old and new sizes to OnGeometrySizeChanged. The NaN and
        /// infinity replacement lives only in the CLR setter, so bindings and direct SetValue calls
        /// store the value as given.
        /// </summary>
        public static readonly DependencyProperty Geometry3DSizeProperty =
            DependencyProperty.Register(nameof(Geometry3DSize), typeof(Size3D), typeof(Geometry3DElement),
                new PropertyMetadata(default(Size3D),
                    (o, args) => ((Geometry3DElement)o).OnGeometrySizeChanged((Size3D)args.OldValue,
                        (Size3D)args.NewValue)));

        /// <summary>
        /// Defaults to 2.0; each change is passed to OnThicknessChanged.
        /// </summary>
        public static readonly DependencyProperty EdgeThicknessProperty =
            DependencyProperty.Register(nameof(EdgeThickness), typeof(double), typeof(Geometry3DElement),
                new PropertyMetadata(2.0,
                    (o, args) => ((Geometry3DElement)o).OnThicknessChanged((double)args.OldValue,
                        (double)args.NewValue)));

        public static readonly DependencyProperty EdgeBrushProperty =
            DependencyProperty.Register(nameof(EdgeBrush), typeof(Brush), typeof(Geometry3DElement),
                new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty IsRotationManipulateEnabledProperty =
            DependencyProperty.Register(nameof(IsRotationManipulateEnabled), typeof(bool), typeof(Geometry3DElement),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsResizingManipulationEnabledProperty =
            DependencyProperty.Register(nameof(IsResizingManipulationEnabled), typeof(bool), typeof(Geometry3DElement),
                new PropertyMetadata(false));

        /// <summary>
        /// Fold and FoldDirectly set this to 0, and Expand and ExpandDirectly set it to their type
        /// argument; PermittedTransform reads it.
        /// </summary>
        private int _expandType;

        public Duration ExpandDuration { get; set; } = new Duration(TimeSpan.FromSeconds(2.0));

        public abstract GeometryVisual3D Geometry { get; }

        public abstract bool FillSurface(Brush brush, Point point);

        public abstract bool FillSurface(Brush brush, Model3D surface);

        public abstract bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface);

        public abstract bool FillLine(Brush brush, Point point);

        public abstract bool FillLine(Brush brush, Line3DProjection line);

        public Size3D Geometry3DSize
        {
            get => (Size3D)GetValue(Geometry3DSizeProperty);
            set
            {
                if (MathHelper.HasAnyNaN(value) || MathHelper.HasAnyInfinity(value))
                {
                    value = DefaultGeometry3DSize;
                }

                SetValue(Geometry3DSizeProperty, value);
            }
        }

        public double EdgeThickness
        {
            get => (double)GetValue(EdgeThicknessProperty);
            set => SetValue(EdgeThicknessProperty, value);
        }

        public Brush EdgeBrush
        {
            get => (Brush)GetValue(EdgeBrushProperty);
            set => SetValue(EdgeBrushProperty, value);
        }

        /// <summary>
        /// At type 0 the element may be resized, moved in plane and rotated in plane; any other
        /// type allows only 2D translation.
        /// </summary>
        public PermittedTransforms PermittedTransform =>
            ExpandType == 0
                ? PermittedTransforms.Resizing | PermittedTransforms.Translating2DInPlane | PermittedTransforms.AxleRotating2DInPlane
                : PermittedTransforms.Translating2D;

        public bool IsRotationManipulateEnabled
        {
            get => (bool)GetValue(IsRotationManipulateEnabledProperty);
            set => SetValue(IsRotationManipulateEnabledProperty, value);
        }

        public bool IsResizingManipulationEnabled
        {
            get => (bool)GetValue(IsResizingManipulationEnabledProperty);
            set => SetValue(IsResizingManipulationEnabledProperty, value);
        }

        public int ExpandType
        {
            get => _expandType;
            set
            {
                _expandType = value;
                // Invalidated on every set, because PermittedTransform is computed from this
                // value.
                this.InvalidatePermittedTransform();
            }
        }

        /// <summary>
        /// May be null, in which case every viewport call below is skipped through the ?. operator.
        /// </summary>
        public GeometryViewport3D Viewport3D { get; protected set; }

        /// <summary>
        /// Occurs when the 3D manipulation is started.
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> Manipulation3DStarted;

        /// <summary>
        /// Occurs when the 3D manipulation is completed.
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> Manipulation3DCompleted;

        public event EventHandler<ExpandEventArgs> Expanding;

        public event EventHandler<ExpandEventArgs> Expanded;

        public event EventHandler<FoldEventArgs> Folding;

        public event EventHandler<FoldEventArgs> Folded;

        protected void OnManipulation3DStarted()
        {
            Manipulation3DStarted?.Invoke(this, new Manipulation3DEventArgs());
        }

        protected void OnManipulation3DCompleted()
        {
            Manipulation3DCompleted?.Invoke(this, new Manipulation3DEventArgs());
        }

        protected void OnExpanding(ExpandEventArgs e)
        {
            Expanding?.Invoke(this, e);
        }

        protected void OnExpanded(ExpandEventArgs e)
        {
            Expanded?.Invoke(this, e);
        }

        protected void OnFolding(FoldEventArgs e)
        {
            Folding?.Invoke(this, e);
        }

        protected void OnFolded(FoldEventArgs e)
        {
            Folded?.Invoke(this, e);
        }

        /// <summary>
        /// Returning null applies no layout clip, so the 3D content is not cut off at the layout
        /// slot.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null;
        }

        protected Geometry3DElement()
        {
        }

        /// <summary>
        /// Stores the full duration for later ExpandDirectly calls but gives the viewport half of
        /// it: 2 s becomes a 1000 ms animation.
        /// </summary>
        public void Expand(Duration duration, int type = 1)
        {
            ExpandDuration = duration;
            ExpandType = type;
            double expandDurationMillionSeconds = duration.TimeSpan.TotalMilliseconds / 2;
            var expandAnimationDuration = new Duration(TimeSpan.FromMilliseconds(expandDurationMillionSeconds));
            Viewport3D?.Expand(expandAnimationDuration, type);
        }

        /// <summary>
        /// Uses half of the stored ExpandDuration, which is 1000 ms at the 2 s default, and sets
        /// ExpandType before calling the viewport.
        /// </summary>
        public void ExpandDirectly(int type = 1)
        {
            double expandDurationMillionSeconds = ExpandDuration.TimeSpan.TotalMilliseconds / 2;
            var expandAnimationDuration = new Duration(TimeSpan.FromMilliseconds(expandDurationMillionSeconds));
            ExpandType = type;
            Viewport3D?.ExpandDirectly(expandAnimationDuration, type);
        }

        /// <summary>
        /// Halves the duration like Expand and resets ExpandType to 0, but doesn't store the
        /// duration in ExpandDuration.
        /// </summary>
        public void Fold(Duration duration)
        {
            double expandDurationMillionSeconds = duration.TimeSpan.TotalMilliseconds / 2;
            var foldAnimationDuration = new Duration(TimeSpan.FromMilliseconds(expandDurationMillionSeconds));
            ExpandType = 0;
            Viewport3D?.Fold(foldAnimationDuration);
        }

        public void FoldDirectly()
        {
            ExpandType = 0;
            Viewport3D?.FoldDirectly();
        }

        public void Stop()
        {
            Viewport3D?.Stop();
        }

        /// <summary>
        /// Called from the Geometry3DSize change callback; it does nothing here and is meant to be
        /// overridden.
        /// </summary>
        protected virtual void OnGeometrySizeChanged(Size3D oldSize, Size3D newSize)
        {
        }

        protected virtual void OnThicknessChanged(double oldThickness, double newThickness)
        {
        }
    }
}
