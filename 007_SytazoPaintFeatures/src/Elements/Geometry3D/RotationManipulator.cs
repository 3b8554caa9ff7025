/*
 * Draws a ring around Axis and turns pointer drags over it into rotations of the target. Each drag
 * step maps the previous and current pointer positions to 3D points, moves them into the element's
 * own space, flattens them onto the plane normal to the axis and measures the signed angle between
 * them as seen from Center. That angle, scaled by Sensitivity, is applied to the target's
 * transform around the target's own origin and reported through ManipulationDelta. The stored
 * pointer position then advances, so the next step is incremental.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Input;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// Enables rotation of an object.
    /// </summary>
    public class RotationManipulator : Manipulator
    {
        /// <summary>
        /// Factor applied to the rotation angle of each drag step
        /// </summary>
        public static readonly double Sensitivity = 30;

        /// <summary>
        /// Dependency property for <see cref="Center"/>
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            "Center",
            typeof(Point3D),
            typeof(RotationManipulator),
            new PropertyMetadata(default(Point3D)));

        /// <summary>
        /// Pointer position of the last handled step, set at drag start and updated after each
        /// step.
        /// </summary>
        private Point _previousViewportPoint;

        /// <summary>
        /// Gets a <see cref="Point3D"/> representing the point that the <see cref="RotationManipulator"/> rotates around.
        /// </summary>
        public Point3D Center
        {
            get => (Point3D) GetValue(CenterProperty);
            set => SetValue(CenterProperty, value);
        }

        /// <summary>
        /// A change to any of the three ring dimensions rebuilds the model through OnSizeChanged.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register(
            "InnerRadius",
            typeof(double),
            typeof(RotationManipulator),
            new PropertyMetadata(1.95, OnSizeChanged));

        public double InnerRadius
        {
            get => (double) GetValue(InnerRadiusProperty);
            set => SetValue(InnerRadiusProperty, value);
        }

        public static readonly DependencyProperty OutterRadiusProperty = DependencyProperty.Register(
            "OutterRadius",
            typeof(double),
            typeof(RotationManipulator),
            new PropertyMetadata(2.0, OnSizeChanged));

        public double OutterRadius
        {
            get => (double) GetValue(OutterRadiusProperty);
            set => SetValue(OutterRadiusProperty, value);
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height",
            typeof(double),
            typeof(RotationManipulator),
            new PropertyMetadata(0.2, OnSizeChanged));

        public double Height
        {
            get => (double) GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }
        
        protected override void OnDragStarted(DeviceDragEventArgs e)
        {
            base.OnDragStarted(e);

            _previousViewportPoint = e.GetPosition(ParentViewport);
        }

        protected override void OnDragDelta(DeviceDragEventArgs e)
        {
            // Steps are ignored unless this ring holds pointer capture.
            if (! PointerInput.IsDeviceCaptured(this))
            {
                return;
            }
            
            Point currViewportPoint = e.GetPosition(ParentViewport);

            // Calculate the 3D points of interest
            Viewport3DHelper.Point2DtoPoint3D(
                ParentViewport, 
                currViewportPoint,
                out Point3D currPoint, 
                out _);

            Viewport3DHelper.Point2DtoPoint3D(
                ParentViewport,
                _previousViewportPoint,
                out Point3D prevPoint, 
                out _);
            
            // 转换为当前元素坐标系空间
            currPoint = ToLocal(currPoint);
            prevPoint = ToLocal(prevPoint);

            // 交点投影到轴向平面
            if (!Axis.X.Equals(0))
            {
                currPoint.X = 0;
                prevPoint.X = 0;
            }
            
            if (!Axis.Y.Equals(0))
            {
                currPoint.Y = 0;
                prevPoint.Y = 0;
            }

            if (!Axis.Z.Equals(0))
            {
                currPoint.Z = 0;
                prevPoint.Z = 0;
            }

            var da = prevPoint - Center;
            var db = currPoint - Center;
            
            // AngleBetween returns an unsigned angle in degrees, and the cross product supplies
            // the sign. With both vectors in the plane normal to an axis-aligned Axis and Center
            // in that plane, the cross product has at most one non-zero component. Its sign flips
            // the result and the factor applies Sensitivity: 2 degrees with a positive cross.Z
            // becomes -60.
            var angle = Vector3D.AngleBetween(da, db);
            var cross = Vector3D.CrossProduct(da, db);

            if (!cross.X.Equals(0))
            {
                angle *= -Sensitivity * cross.X / Math.Abs(cross.X);
            }

            if (!cross.Y.Equals(0))
            {
                angle *= -Sensitivity * cross.Y / Math.Abs(cross.Y);
            }
            
            if (!cross.Z.Equals(0))
            {
                angle *= -Sensitivity * cross.Z / Math.Abs(cross.Z);
            }

            // Translation is removed before rotating and restored afterwards, so the target turns
            // about its own origin instead of the world origin; Axis * m carries the axis through
            // the target matrix. Without a target transform, only the event is raised.
            if (TargetTransform != null)
            {
                var m = TargetTransform.Value;
                double x = m.OffsetX, y = m.OffsetY, z = m.OffsetZ;
                m.Translate(new Vector3D(-x, -y, -z));
                m.Rotate(new Quaternion(Axis * m, angle));
                m.Translate(new Vector3D(x, y, z));
                TargetTransform = new MatrixTransform3D(m);
            }

            OnManipulationDelta(
                new Manipulation3DEventArgs
                {
                    Type = Manipulation3DType.Rotate, Axis = Axis, Delta = angle, Center = Center
                });

            // Advancing the stored point makes the next step measure only the new movement.
            _previousViewportPoint = currViewportPoint;
        }

        private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var rotation = (RotationManipulator) obj;
            rotation.UpdateVisual3DModel();
        }

        protected override void UpdateVisual3DModel()
        {
            // The ring is built around local Y and rotated onto Axis the same way as the resize
            // handles; for Axis (0,1,0) the rotation angle is 0.
            var torus = new PipeBuilder(this, InnerRadius, OutterRadius, Height).ToSurface();
            torus.Material = new DiffuseMaterial(Brush);

            var rotation = Vector3D.CrossProduct(new Vector3D(0, 1, 0), Axis);
            var angle = Vector3D.AngleBetween(new Vector3D(0, 1, 0), Axis);

            torus.Transform = new RotateTransform3D(new AxisAngleRotation3D(rotation, angle));

            Visual3DModel = torus;
        }
    }
}
