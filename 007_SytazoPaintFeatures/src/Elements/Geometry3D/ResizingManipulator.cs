/*
 * Draws a single resize handle as a cylinder with a sphere at its tip, pointing along Axis, and
 * turns pointer drags into a new Length. At drag start the handle's two ends are projected to the
 * viewport and their screen distance is recorded. Each drag step measures how far the pointer has
 * travelled along that screen direction and scales the starting Length by the same ratio. Any
 * change to Radius, Thickness or Length rebuilds the model, and a Length change also raises
 * LengthChanged with the old and new values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// A single end manipulator for scaling a <see cref="Visual3D"/>.
    /// </summary>
    public class ResizingManipulator : Manipulator
    {
        public double Radius
        {
            get => (double) GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public double Thickness
        {
            get => (double) GetValue(ThicknessProperty);
            set => SetValue(ThicknessProperty, value);
        }
        
        public double Length
        {
            get => (double) GetValue(LengthProperty);
            set => SetValue(LengthProperty, value);
        }

        public event EventHandler<ValueChangeEventArgs<double>> LengthChanged;

        /// <summary>
        /// 改变元素的长度最少需要改变的比例，改变少于这个比例则不响应放大缩小操作
        /// </summary>
        public double MinRatio { get; set; } = 0.02;

        /// <summary>
        /// 改变元素的长度最少需要改变的长度，少于这个长度则不响应放大缩小操作
        /// </summary>
        public double MinPixelLength { get; set; } = 15;

        /// <summary>
        /// Length and projected screen length of the handle, captured at drag start; every drag
        /// step scales from these, not from the previous step.
        /// </summary>
        private double _previousLength;
        private double _previousDistance;
        private Point? _startPoint;
        private Point? _endPoint;
        /// <summary>
        /// Pointer position at drag start; it is not moved during the drag, so each step measures
        /// the total displacement since the drag began.
        /// </summary>
        private Point _previousPoint;

        public ResizingManipulator() {}

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius", 
            typeof(double), 
            typeof(ResizingManipulator), 
            new PropertyMetadata(0.07, (o, args) =>
        {
            ((ResizingManipulator) o).UpdateVisual3DModel();
        }));
        
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            "Thickness", 
            typeof(double), 
            typeof(ResizingManipulator),
            new PropertyMetadata(0.015, (o, args) =>
            {
                ((ResizingManipulator) o).UpdateVisual3DModel();
            }));

        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(
            "Length", 
            typeof(double), 
            typeof(ResizingManipulator),
            new PropertyMetadata(2.0, OnLengthChanged));

        protected override void OnDragStarted(DeviceDragEventArgs e)
        {
            base.OnDragStarted(e);
            _previousLength = Length;

            _previousPoint = e.GetPosition(ParentViewport);

            // 记录当前变换矩阵
            var matrix = Visual3DModel.Transform.Value;
            
            // 计算开始点和结束点
            var p1 = Position;
            var p2 = new Point3D(Position.X, Position.Y + Length, Position.Z);

            // For the Y axis only half the length is used as the screen reference, so the same
            // pointer movement gives a larger ratio than on X or Z.
            if (Axis == new Vector3D(0, 1, 0))
            {
                p2 = new Point3D(Position.X, Position.Y + Length / 2, Position.Z);
            }
            
            // 计算开始点和结束点投影到ViewPort3d的坐标
            _startPoint = Project(matrix.Transform(p1));
            _endPoint = Project(matrix.Transform(p2));

            // 计算投影点的距离
            if (_startPoint != null && _endPoint != null)
            {
                _previousDistance = (_endPoint.Value - _startPoint.Value).Length;
            }
        }

        protected override void OnDragDelta(DeviceDragEventArgs e)
        {
            // Steps are ignored unless this handle holds pointer capture and both ends were
            // projected at drag start.
            if (! PointerInput.IsDeviceCaptured(this) || _startPoint == null || _endPoint == null)
            {
                return;
            }
            
            var position = e.GetPosition(ParentViewport);
            
            // 鼠标移动距离
            var distance = (position- _previousPoint).Length;
            
            // 获取此时鼠标移动的方向
            var v1 = _endPoint.Value - _startPoint.Value;
            var v2 = position - _previousPoint;
            v1.Normalize();
            v2.Normalize();

            // After normalizing, v1 * v2 is the dot product, the cosine between the handle's
            // screen direction and the pointer's movement, so m is the signed pointer travel along
            // the handle; moving against the handle makes m negative.
            var m = v1 * v2 * distance;

            // Example: a start screen length of 100 px and 30 px of travel along the handle give a
            // ratio of 1.3, while 30 px against it give 0.7. If the pointer is back at its start
            // point, v2 is a zero vector and normalizing it yields NaN, so the step is dropped.
            var ratio = 1 + m / _previousDistance;
            if (double.IsNaN(ratio))
            {
                return;
            }

            // Clamping keeps the new length positive however far the pointer moves back; with
            // MinRatio 0.02 and a start Length of 2, the handle cannot drop below 0.04.
            if (ratio < MinRatio)
            {
                ratio = MinRatio;
            }

            var newLength = ratio * _previousLength;
            
            // The new length is applied only if it would appear longer than MinPixelLength on
            // screen. This is measured between Position and a point newLength above it along Y,
            // both projected without the model transform.
            var p1 = Project(Position);
            var p2 = Project(Position + new Vector3D(0,newLength,0));
            
            if (p1 != null && p2 != null && (p1.Value - p2.Value).Length > MinPixelLength)
            {
                // 设置长度
                Length = newLength;                
            }
            
            base.OnDragDelta(e);
        }

        protected override void UpdateVisual3DModel()
        {
            // All parts are built along local Y, with both tip spheres centred at Length / 2 from
            // the origin.
            var body = new CylinderBuilder(this, Thickness, Length).ToSurface();
            
            var endSphere = Model3DBuilder.BuildSphere(new Point3D(0, Length / 2,0), Radius);

            // A second sphere, twice the radius and with a transparent material, surrounds the tip
            // without being visible.
            var clickSphere = Model3DBuilder.BuildSphere(new Point3D(0, Length / 2, 0), 2 * Radius);

            body.Material = new DiffuseMaterial(Brush);
            body.BackMaterial = null;
            
            endSphere.Material = new DiffuseMaterial(Brush);
            endSphere.BackMaterial = null;
            
            clickSphere.Material = new DiffuseMaterial(Brushes.Transparent);
            clickSphere.BackMaterial = null;
            
            var group = new Model3DGroup
            {
                Children = new Model3DCollection
                {
                    body,
                    endSphere,
                    clickSphere
                }
            };

            // Rotation from local Y onto Axis: for Axis (1,0,0) the cross product is (0,0,-1) and
            // the angle is 90 degrees; for Axis (0,1,0) the angle is 0.
            var rotation = Vector3D.CrossProduct(new Vector3D(0, 1, 0), Axis);
            var angle = Vector3D.AngleBetween(new Vector3D(0, 1, 0), Axis);
            
            // 汇总所有变换
            group.Transform = new Transform3DGroup
            {
                Children = new Transform3DCollection
                {
                    new TranslateTransform3D(new Vector3D(Position.X, Position.Y + Length / 2, Position.Z)),
                    new RotateTransform3D(new AxisAngleRotation3D(rotation, angle)),
                }
            };
            
            Visual3DModel = group;
        }

        /// <summary>
        /// Dependency property callbacks fire only when the value actually changes, so
        /// LengthChanged is raised once per distinct new length, after the model has been rebuilt.
        /// </summary>
        private static void OnLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs arg)
        {
            if (obj is ResizingManipulator resizingManipulator)
            {
                resizingManipulator.UpdateVisual3DModel();
                resizingManipulator
                    .LengthChanged?
                    .Invoke(resizingManipulator, new ValueChangeEventArgs<double>((double) arg.OldValue, (double) arg.NewValue));
            }
        }
    }
}
