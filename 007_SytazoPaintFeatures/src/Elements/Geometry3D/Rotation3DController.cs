/*
 * Hosts rotation manipulators in a Viewport3D with an orthographic camera and lights, and applies
 * their rotations to a list of Geometry3DElement objects. When a manipulation starts, each
 * element's viewport is put into manipulating mode and its visual offset is stored in an attached
 * property. Rotate deltas then turn each element's geometry about the scene point under this
 * control's center. On completion the stored and new offsets are compared to move each element's
 * Location. Each manipulation event is raised again to outside handlers after the per-element
 * work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Collections.Generic;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class Rotation3DController : Viewport3D, IManipulator
{
    /// <summary>
    /// Attached per element; it holds the viewport's visual offset from manipulation start until
    /// completion, and defaults to the zero vector.
    /// </summary>
    public static readonly DependencyProperty OffsetProperty = DependencyProperty.RegisterAttached("Offset",
        typeof(Vector), typeof(Rotation3DController), new PropertyMetadata(default(Vector)));

    #region 静态属性

    public static Vector3D DefaultLightDirection { get; } = new(-3, -2, -1);

    public static Color DefaultLightColor { get; } = Colors.White;

    public static Color DefaultLightGrayColor { get; } = Color.FromRgb(100, 100, 100);

    public static double DefaultCameraViewWidth { get; } = 12;

    public static Point3D DefaultCameraPosition { get; } = new(30, 20, 50);

    public static Point3D DefaultLightPosition { get; } = new(30, 20, 50);

    public static Vector3D DefaultLookDirection { get; } = new Vector3D(-3, -2, -5);

    #endregion

    private readonly ModelVisual3D _target = new();
    private readonly RotationManipulators _manipulators = new();
    private readonly IList<Geometry3DElement> _elements;

    public readonly Size DefaultViewport3DSize = new(300, 300);

    /// <summary>
    /// Hides the base Camera so only this class can replace it; reads still go to the base
    /// property.
    /// </summary>
    public new Camera Camera
    {
        get => base.Camera;
        private set => base.Camera = value;
    }

    public Rotation3DController(IList<Geometry3DElement> elements)
    {
        _elements = elements;

        // A null list throws here, before the manipulators, camera or light are created.
        if (_elements == null) throw new ArgumentException("_elements");

        InitializeManipulators();
        InitializeCamera();
        InitializeGeometryLight();
    }

    public event EventHandler<Manipulation3DEventArgs>? ManipulationStarted;
    public event EventHandler<Manipulation3DEventArgs>? ManipulationDelta;
    public event EventHandler<Manipulation3DEventArgs>? ManipulationCompleted;

    private void InitializeManipulators()
    {
        _manipulators.Target = _target;
        _manipulators.ManipulationStarted += OnManipulationStarted;
        _manipulators.ManipulationDelta += OnManipulationDelta;
        _manipulators.ManipulationCompleted += OnManipulationCompleted;
        Children.Add(_manipulators);
    }

    private void OnManipulationStarted(object? sender, Manipulation3DEventArgs e)
    {
        // Each viewport begins manipulating and its current visual offset is saved so completion
        // can compare it with the new one.
        foreach (var element in _elements)
        {
            element.Viewport3D.BeginManipulating();
            SetOffset(element, element.Viewport3D.GetVisualOffset());
        }

        ManipulationStarted?.Invoke(this, e);
    }

    private void OnManipulationDelta(object? sender, Manipulation3DEventArgs e)
    {
        foreach (var element in _elements)
        {
            // Only Rotate deltas change geometry; other types are just forwarded through
            // ManipulationDelta.
            if (e.Type == Manipulation3DType.Rotate)
            {
                var p = AdornerCenterToElement(element);
                var m = element.Geometry.Transform.Value;
                // Translate and Rotate append to the existing matrix, so the geometry is moved to
                // put p at the origin, rotated by e.Delta degrees about e.Axis, then moved back,
                // turning it about p rather than the world origin.
                m.Translate(new Point3D(0, 0, 0) - p);
                m.Rotate(new Quaternion(e.Axis, e.Delta));
                m.Translate(p - new Point3D(0, 0, 0));
                element.Geometry.Transform = new MatrixTransform3D(m);
            }
        }

        ManipulationDelta?.Invoke(this, e);
    }

    private void OnManipulationCompleted(object? sender, Manipulation3DEventArgs e)
    {
        foreach (var element in _elements)
        {
            element.Viewport3D.EndManipulating();

            var oldOffset = GetOffset(element);
            var newOffset = element.Viewport3D.GetVisualOffset();
            var p1 = element.Viewport3D.TranslatePoint((Point)oldOffset, element);
            var p2 = element.Viewport3D.TranslatePoint((Point)newOffset, element);
            var p3 = new RotateTransform(element.Rotation, element.Width / 2, element.Height / 2).Transform(new Point());
            var p4 = element.Viewport3D.TranslatePoint(new Point(), element);

            // Location shifts by the offset change measured in element coordinates (p1 − p2), plus
            // the gap between the viewport origin (p4) and where rotating (0,0) by
            // element.Rotation about the element center sends it (p3).
            element.Location += p4 - p3 + (p1 - p2);
        }

        // Raised after every element is updated, so handlers see the final Location values.
        ManipulationCompleted?.Invoke(this, e);
    }

    /// <summary>
    /// Maps this control's center into the element's viewport and unprojects it using the origin
    /// and the +Z vector; when no point is found, the world origin is the pivot.
    /// </summary>
    private Point3D AdornerCenterToElement(Geometry3DElement element)
    {
        var result = new Point3D { };
        var center = new Point(ActualWidth / 2, ActualHeight / 2);
        var p = TranslatePoint(center, element.Viewport3D);
        var n = Viewport3DHelper.UnProject(element.Viewport3D, p, new Point3D(), new Vector3D(0, 0, 1));
        if (n.HasValue) result = n.Value;

        return result;
    }

    private static void SetOffset(Geometry3DElement element, Vector value)
    {
        element.SetValue(OffsetProperty, value);
    }

    private static Vector GetOffset(Geometry3DElement element)
    {
        return (Vector)element.GetValue(OffsetProperty);
    }

    private void InitializeCamera()
    {
        // An orthographic camera keeps on-screen size independent of distance; the view is 12
        // units wide.
        Camera = new OrthographicCamera { Width = DefaultCameraViewWidth };
        ((ProjectionCamera)Camera).Position = DefaultCameraPosition;
        ((ProjectionCamera)Camera).LookDirection = DefaultLookDirection;
    }

    private void InitializeGeometryLight()
    {
        // 添加光源
        var originalLight = new ModelVisual3D();
        var group = new Model3DGroup();
        var collection = new Model3DCollection();
        // A gray directional light plus an AmbientLight, whose parameterless constructor gives
        // white, light the scene.
        collection.Add(new DirectionalLight { Direction = DefaultLightDirection, Color = DefaultLightGrayColor });
        collection.Add(new AmbientLight());

        group.Children = collection;
        originalLight.Content = group;
        Children.Add(originalLight);
    }
}
