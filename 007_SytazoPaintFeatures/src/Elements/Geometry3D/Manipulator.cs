/*
 * Base for a draggable 3D handle. A PointerInput3 helper turns pointer drags on the element into
 * calls to the overridable OnDrag* methods, and these re-raise them as ManipulationStarted,
 * ManipulationDelta and ManipulationCompleted events. OnDragStarted captures the enclosing
 * Viewport3D and its ProjectionCamera and aims the hit plane along the camera's look direction;
 * the projection and hit-plane helpers depend on that captured viewport. Changing Position moves
 * the element by a translation, while changing Axis or Brush asks the subclass to rebuild through
 * UpdateVisual3DModel.
 */
using Sytazo.Paint.Framework.Helpers;
using Sytazo.Windows.Input;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 坐标轴操作对象基类。
    /// </summary>
    public abstract class Manipulator : UIElement3D, IManipulator
    {
        private readonly PointerInput3<Manipulator> _pointerInput;

        /// <summary>
        /// 构造函数。
        /// </summary>
        protected Manipulator()
        {
            // Setting Brush fires the Brush change callback, which calls the abstract
            // UpdateVisual3DModel. That override therefore runs before the derived constructor's
            // body, so it must cope with fields the subclass has not yet set.
            Brush = Brushes.LightSkyBlue;

            // The helper is bound to this element and kept in a field; its three drag handlers are
            // registered here and lead to the On* methods below.
            _pointerInput = new PointerInput3<Manipulator>(this) { HandleOrignalArgs = true };

            _pointerInput.AddPointerDragStartedHandler(DragStarted);
            _pointerInput.AddPointerDragDeltaHandler(DragDelta);
            _pointerInput.AddPointerDragCompletedHandler(DragCompleted);
        }

        /// <summary>
        /// 设置/获取操作轴向方向。
        /// </summary>
        public Vector3D Axis
        {
            get => (Vector3D)GetValue(AxisProperty);
            set => SetValue(AxisProperty, value);
        }

        /// <summary>
        /// 设置/获取颜色。
        /// </summary>
        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        /// <summary>
        /// 设置坐标轴操作对象位置属性。
        /// </summary>
        public Point3D Position
        {
            get => (Point3D)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// 设置/获取图形操作对象目标变换属性。
        /// </summary>
        public Transform3D TargetTransform
        {
            get => (Transform3D)GetValue(TargetTransformProperty);
            set => SetValue(TargetTransformProperty, value);
        }

        /// <summary>
        /// 操作开始时触发。
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> ManipulationStarted;

        /// <summary>
        /// 操作结束时触发。
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> ManipulationCompleted;

        /// <summary>
        /// 操作更新时触发。
        /// </summary>
        public event EventHandler<Manipulation3DEventArgs> ManipulationDelta;

        /// <summary>
        /// 射线投影判断平面。
        /// </summary>
        protected Vector3D HitPlaneNormal { get; set; }

        /// <summary>
        /// 坐标轴所属视口。
        /// </summary>
        protected Viewport3D ParentViewport { get; set; }

        /// <summary>
        /// 坐标轴所属视口相机。
        /// </summary>
        protected ProjectionCamera Camera { get; set; }

        /// <summary>
        /// 更新坐标轴操作对象可见状态。
        /// </summary>
        protected abstract void UpdateVisual3DModel();

        /// <summary>
        /// 坐标轴开始拖放行为。
        /// </summary>
        /// <param name="e">拖放行为参数。</param>
        protected virtual void OnDragStarted(DeviceDragEventArgs e)
        {
            // The viewport and camera are looked up again at each drag start. The null-conditional
            // leaves Camera null when no viewport is found, and a camera that is not a
            // ProjectionCamera also gives null.
            ParentViewport = Visual3DHelper.GetViewport3D(this);
            Camera = ParentViewport?.Camera as ProjectionCamera;

            if (Camera != null)
            {
                // When Camera is null, HitPlaneNormal keeps whatever value it had before.
                HitPlaneNormal = Camera.LookDirection;
            }

            // The base version raises the event with default arguments: Translate, axis (1, 0, 0)
            // and zero delta. Subclasses that need real values call OnManipulationStarted with
            // their own arguments.
            OnManipulationStarted(new Manipulation3DEventArgs());
        }

        /// <summary>
        /// 坐标轴拖放更新行为。
        /// </summary>
        /// <param name="e">拖放行为参数。</param>
        protected virtual void OnDragDelta(DeviceDragEventArgs e)
        {
            // The base delta carries no measured movement; subclasses compute Delta and Axis
            // themselves and raise OnManipulationDelta.
            OnManipulationDelta(new Manipulation3DEventArgs());
        }

        /// <summary>
        /// 坐标轴拖放结束行为。
        /// </summary>
        /// <param name="e">拖放行为参数。</param>
        protected virtual void OnDragCompleted(DeviceDragEventArgs e)
        {
            OnManipulationCompleted(new Manipulation3DEventArgs());
        }

        /// <summary>
        /// 当坐标轴操作开始时触发。
        /// </summary>
        /// <param name="e">参数信息。</param>
        protected void OnManipulationStarted(Manipulation3DEventArgs e)
        {
            ManipulationStarted?.Invoke(this, e);
        }

        /// <summary>
        /// 当坐标轴操作结束时触发。
        /// </summary>
        /// <param name="e">参数信息</param>
        protected void OnManipulationCompleted(Manipulation3DEventArgs e)
        {
            ManipulationCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// 当坐标轴更新时触发。
        /// </summary>
        /// <param name="e">参数信息</param>
        protected void OnManipulationDelta(Manipulation3DEventArgs e)
        {
            ManipulationDelta?.Invoke(this, e);
        }

        /// <summary>
        /// 计算点在三维空间二维投影坐标。
        /// </summary>
        /// <param name="point">计算三维坐标点。</param>
        /// <returns>在三维空间二维投影坐标。</returns>
        protected Point? Project(Point3D point)
        {
            // Maps a point in this element's space to 2D viewport coordinates, or to null when
            // TransformToAncestor returns no transform. ParentViewport is assigned only in
            // OnDragStarted, so this is meant for use during a drag.
            return TransformToAncestor(ParentViewport)?.Transform(point);
        }

        /// <summary>
        /// 将世界坐标系中的点转换到局部坐标系中。
        /// </summary>
        /// <param name="worldPoint">需要被转换的世界坐标系中的点。</param>
        /// <returns>返回转换到局部坐标系中的点。</returns>
        protected Point3D ToLocal(Point3D worldPoint)
        {
            // Matrix3D.Invert throws InvalidOperationException when the world matrix is singular,
            // for example when a scale of zero has flattened the element.
            var worldMatrix = Visual3DHelper.GetWorldTransform(this);
            worldMatrix.Invert();

            return new MatrixTransform3D(worldMatrix).Transform(worldPoint);
        }

        /// <summary>
        /// 将局部坐标系中的点转换为世界坐标系中的点。
        /// </summary>
        /// <param name="localPoint">需要被转换的局部坐标系中的点。</param>
        /// <returns>返回转换到世界坐标系中的点。</returns>
        protected Point3D ToWorld(Point3D localPoint)
        {
            return new MatrixTransform3D(Visual3DHelper.GetWorldTransform(this)).Transform(localPoint);
        }

        /// <summary>
        /// 将局部坐标系中的向量转换为世界坐标系中的向量。
        /// </summary>
        /// <param name="localVector">需要被转换的局部坐标系中的向量。</param>
        /// <returns>返回转换到世界坐标系中的向量。</returns>
        protected Vector3D ToWorld(Vector3D localVector)
        {
            // Transforming a Vector3D applies only the matrix's linear part, so the translation in
            // the world matrix does not shift the vector; use this overload for directions such as
            // Axis.
            return new MatrixTransform3D(Visual3DHelper.GetWorldTransform(this)).Transform(localVector);
        }

        /// <summary>
        /// Get the intersection point of a ray from the eye through the mouse 2D position
        /// with the tangent plane normal to the camera.
        /// </summary>
        /// <param name="point">Point to transform.</param>
        /// <param name="hitPlaneOrigin">Z offset of the tangent plane in front of the camera.</param>
        /// <param name="hitPlaneNormal">Hit Plane Normal.</param>
        /// <returns>The 3-D hit point.</returns>
        protected virtual Point3D? GetHitPlanePoint(Point point, Point3D hitPlaneOrigin, Vector3D hitPlaneNormal)
        {
            var view = ParentViewport;
            if (view == null)
            {
                return null;
            }

            // Returns null when no drag has set ParentViewport; otherwise it hands the 2D point
            // and the plane to Viewport3DHelper.UnProject.
            return Viewport3DHelper.UnProject(view, point, hitPlaneOrigin, hitPlaneNormal);
        }

        private void DragStarted(object sender, DeviceDragEventArgs e)
        {
            OnDragStarted(e);
        }

        private void DragDelta(object sender, DeviceDragEventArgs e)
        {
            OnDragDelta(e);
        }

        private void DragCompleted(object sender, DeviceDragEventArgs e)
        {
            OnDragCompleted(e);
        }

        private void OnAxisChanged()
        {
            // Axis and Brush both lead to UpdateVisual3DModel, while Position only moves the
            // element.
            UpdateVisual3DModel();
        }

        private void OnPositionChanged()
        {
            // Replaces the whole Transform with a pure translation, so any other transform set on
            // this element is discarded when Position changes.
            Transform = new TranslateTransform3D(Position.X, Position.Y, Position.Z);
        }

        private void OnBrushChanged()
        {
            UpdateVisual3DModel();
        }

        #region DependencyProperty

        /// <summary>
        /// 坐标轴操作对象轴向方向。
        /// </summary>
        public static readonly DependencyProperty AxisProperty = DependencyProperty.Register(
           "Axis",
           typeof(Vector3D),
           typeof(Manipulator),
           new FrameworkPropertyMetadata(
               new Vector3D(0.0, 1.0, 0.0),
               FrameworkPropertyMetadataOptions.AffectsRender,
               (o, args) => ((Manipulator)o).OnAxisChanged()));

        /// <summary>
        /// 坐标轴操作对象的位置属性。
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position",
            typeof(Point3D),
            typeof(Manipulator),
            new FrameworkPropertyMetadata(
                default(Point3D),
                FrameworkPropertyMetadataOptions.AffectsRender,
                (s, e) => ((Manipulator)s).OnPositionChanged()));

        /// <summary>
        /// 坐标轴操作对象目标变换属性。
        /// </summary>
        public static readonly DependencyProperty TargetTransformProperty = DependencyProperty.Register(
            "TargetTransform",
            typeof(Transform3D),
            typeof(Manipulator),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 坐标轴操作对象颜色属性。
        /// </summary>
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
            "Brush",
            typeof(Brush),
            typeof(Manipulator),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender,
                (s, e) => ((Manipulator)s).OnBrushChanged()));
        #endregion
    }
}
