/*
 * Runs a rotate drag on a selection box handle. On start it records a pivot, opens a Rotate
 * transform on the slide's Transformer and notifies the adapter attached to the handle. Each move
 * turns the pointer's movement into an angle about the pivot and passes it to the adapter. On
 * completion a single element's logical origin is set from the pivot, the transform is completed,
 * and the final angle may be snapped to a nearby angle. Cancel completes the transform with true
 * and removes the pivot marker.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 提供控制点的旋转变换行为。
    /// </summary>
    class SelectionBoxRotateTransformAction : SelectionBoxAction
    {
        /// <summary>
        /// The four handlers share the fields below, so a drag is expected as one start, any number
        /// of deltas, then a completion or a cancel.
        /// </summary>
        internal SelectionBoxRotateTransformAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }

        private Transformer _transformer;
        private IElementManipulationAdapter _adapter;
        private PermittedTransforms _permitted;

        // 定义中心点。
        private Point _center;

        // 判断是否有发生旋转行为（为了判断是否发生过旋转才需要自动对准）
        private bool _hasRotated;

        /// <summary>
        /// The circle marker and the adorner layer it was added to; both stay unset when no marker
        /// is drawn.
        /// </summary>
        private ShapeAdorner _adorner;
        private AdornerLayer _slideLayer;
        /// <summary>
        /// Pivot in slide coordinates: the selection center, or the rotation center of a single
        /// element whose rotation center is visible.
        /// </summary>
        private Point _origin;

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            _hasRotated = false;

            // 1. 获取选中元素允许的变换行为。
            _permitted = SelectedElements.GetPermittedTransform();
            // 2. 获取选择操作器的真实边界。
            _center = ((ISlideLayeredOperator)SelectionOperator).Bounds.Center();

            _transformer = Transformer.GetTransformer(CurrentSlide);
            _transformer.StartTransform(SelectionOperator, behavior: TransformBehavior.Rotate);

            // The adapter comes from the attached Adapter property on AssociatedObject and is
            // required for the rest of the drag.
            _adapter = SelectionBoxTransformAction.GetAdapter(AssociatedObject);
            if (_adapter == null)
            {
                throw new InvalidOperationException("当指定选择框控制点以 RenderTransform 模式变换时，需同时指定 Adapter 的附加属性。");
            }

            _adapter.NotifyStarted(new TransformRoutedEventArgs(Transformer.TransformStartedEvent,
                CurrentSlide, SelectedElements,
                TransformBehavior.Rotate, TransformBehavior.Sizable));

            // Default pivot; the early return below keeps it for multi-selection or a hidden
            // rotation center.
            _origin = _center;
            // 若选中元素的个数大于 1 个，不提供显示旋转中心标记。
            if (SelectedElements.Count > 1 || !SelectedElements.First().RotationCenter.IsVisible)
            {
                return;
            }

            Element element = SelectedElements.First();
            // GetVisualOriginPoint yields the rotation center as fractions of the bounds. Scaling
            // by width and height gives element-local coordinates, e.g. (0.5, 0.25) on a 200×80
            // element gives (100, 20). That point is then translated to slide coordinates.
            Point rotationCenter = element.Bounds.GetVisualOriginPoint(element.Rotation, element.LogicalOriginPoint);
            Point center = new Point(element.Bounds.Width * rotationCenter.X, element.Bounds.Height * rotationCenter.Y);
            _origin = element.TranslatePoint(center, CurrentSlide);

            AddAdorner(_origin);
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            _hasRotated = true;
            // 修正：旋转角度受到旋转中心影响，其他控制点不能持有旋转中心偏移的全局坐标系。
            double angle = Vector.AngleBetween(e.Position - e.OffsetToLast - _origin, e.Position - _origin);

            ManipulationDelta delta = new ManipulationDelta(default, angle, new Vector(1, 1), new Vector(0, 0));

            // The first callback rotates a bounds/rotation pair about the pivot; the second
            // returns the same delta and pivot whatever is permitted.
            _adapter.Apply((bounds, rotation) =>
            {
                Transformer.Transform(ref bounds, ref rotation, delta, _origin);
                return Tuple.Create(bounds, rotation);
            }, permitted => Tuple.Create(delta, _origin));
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            // 若选中多个元素，不提供旋转中心标记。
            if (SelectedElements.Count() == 1)
            {
                SetElementToCorrectLocation(SelectedElements.First(), _origin);
            }

            ClearAdorner();

            _transformer.CompleteTransform(false);

            _adapter.NotifyCompleted();
            // The adapter offers the original angle. FindNearestMinAngle returns the nearest
            // candidate and its difference, and align runs only when the difference is below the
            // slide's ManipulationRotateAlignThreshold.
            if (_hasRotated && CheckAlignNeeded())
            {
                _adapter = SelectionBoxTransformAction.GetAdapter(AssociatedObject);
                _adapter.AlignAngle((originAngle, align) =>
                {
                    var (newAngle, mismatch) = SelectionRotateTransformer.FindNearestMinAngle(originAngle);
                    if (mismatch < CurrentSlide.GetSettings<ThresholdBoardSettings>().ManipulationRotateAlignThreshold)
                    {
                        align?.Invoke(newAngle);
                    }
                });
            }

            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            // Cleared so that a later Canceled event returns early.
            _adapter = null;
        }

        private void SetElementToCorrectLocation(Element element, Point origin)
        {
            // The slide-space pivot becomes element coordinates, then fractions of the element
            // size. E.g. (50, 40) in a 100×80 element gives (0.5, 0.5), which is turned back into
            // a logical origin with the element's rotation.
            var realOrigin = CurrentSlide.TranslatePoint(origin, element);
            var proportionPoint = new Point(realOrigin.X / element.Bounds.Width, realOrigin.Y / element.Bounds.Height);

            element.LogicalOriginPoint = element.Bounds.GetLogicalOriginPoint(element.Rotation, proportionPoint);
        }

        private void AddAdorner(Point p)
        {
            // Without a rotate-origin brush no marker is drawn and _adorner is left as it was.
            var brush = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin);
            if (brush == null)
            {
                return;
            }

            _slideLayer = AdornerLayer.GetAdornerLayer(CurrentSlide);
            _adorner = new ShapeAdorner(CurrentSlide, false);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // A circle of radius 10 centered on the pivot.
                dc.DrawEllipse(brush, null, p, 10, 10);
            }

            _adorner.AddVisual(visual);
            _slideLayer.Add(_adorner);
        }

        private void ClearAdorner()
        {
            if (_adorner == null)
            {
                return;
            }

            _adorner.ClearValue();
            _slideLayer.Remove(_adorner);
        }

        /// <summary>
        /// Multi-selection always allows snapping. A single element allows it only when its logical
        /// origin is within 0.01 of (0.5, 0.5) on both axes, e.g. (0.505, 0.495) qualifies but
        /// (0.52, 0.5) does not.
        /// </summary>
        private bool CheckAlignNeeded()
        {
            if (SelectedElements.Count() > 1)
            {
                return true;
            }

            var element = SelectedElements.First();

            return Math.Abs(element.LogicalOriginPoint.X - 0.5) < 0.01 &&
                   Math.Abs(element.LogicalOriginPoint.Y - 0.5) < 0.01;
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            // A null adapter means no drag is in progress, or the drag already completed.
            if (_adapter == null)
            {
                return;
            }

            _transformer.CompleteTransform(true);

            _adapter.NotifyCompleted();
            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());

            _adapter = null;
            ClearAdorner();
        }
    }
}
