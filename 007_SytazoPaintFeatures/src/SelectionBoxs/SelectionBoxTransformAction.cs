/*
 * Handles drags on the selection box's scale handles by one of two paths chosen at drag start. The
 * proxy path feeds the cumulative offset to the slide's Transformer. The direct path, for corner
 * handles only, turns the offset into a uniform scale ratio about the opposite corner and applies
 * it through the adapter attached to the handle. Both paths share the started transform, the
 * adapter notifications and the refresh of every selection operator at the end. The class also
 * defines the attached Adapter and inherited InverseZoomRatio properties.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Linq;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Features.Transformation.Manipulation;
using Sytazo.Paint.Performance;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 提供控制点的变换行为。
    /// </summary>
    public class SelectionBoxTransformAction : SelectionBoxAction
    {
        /// <summary>
        /// Read from the handle at drag start by this class and by the rotate action; both throw
        /// when it is unset.
        /// </summary>
        public static readonly DependencyProperty AdapterProperty = DependencyProperty.RegisterAttached(
            "Adapter", typeof(IElementManipulationAdapter), typeof(SelectionBoxTransformAction), new PropertyMetadata(default(IElementManipulationAdapter)));

        public static void SetAdapter(DependencyObject element, IElementManipulationAdapter value)
        {
            element.SetValue(AdapterProperty, value);
        }

        public static IElementManipulationAdapter GetAdapter(DependencyObject element)
        {
            return (IElementManipulationAdapter)element.GetValue(AdapterProperty);
        }

        /// <summary>
        /// 画板缩放比例的倒数，角控件用它保持屏幕上的大小不变。
        /// </summary>
        public static readonly DependencyProperty InverseZoomRatioProperty = DependencyProperty.RegisterAttached(
            "InverseZoomRatio", typeof(double), typeof(SelectionBoxTransformAction),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Registered with Inherits, so a value set on an ancestor reaches the handles beneath it.
        /// When unset, it reads 1.0.
        /// </summary>
        public static void SetInverseZoomRatio(DependencyObject element, double value)
        {
            element.SetValue(InverseZoomRatioProperty, value);
        }

        public static double GetInverseZoomRatio(DependencyObject element)
        {
            return (double)element.GetValue(InverseZoomRatioProperty);
        }

        public SelectionBoxTransformAction()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
            Canceled += OnCanceled;
        }

        private Transformer _transformer;
        private IElementManipulationAdapter _adapter;
        /// <summary>
        /// _originBounds is the selection bounds at drag start. _lastBounds holds the bounds from
        /// the previous delta and starts equal to _originBounds.
        /// </summary>
        private Rect _originBounds;
        private Rect _lastBounds;
        /// <summary>
        /// Created only on the direct path, and ended in OnDragCompleted or OnCanceled.
        /// </summary>
        private IContinuousProgressPerformanceCollector _collector;

        /// <summary>
        /// True when deltas go to the Transformer instead of the adapter.
        /// </summary>
        private bool _useProxy;

        /// <summary>
        /// When false, the direct path still runs but with a scale of (1, 1).
        /// </summary>
        private bool _canScale;

        /// <summary>
        /// The smallest width and height that ExpandBounds lets the dragged bounds reach.
        /// </summary>
        private static readonly Size MinSize = new Size(1, 1);

        /// <summary>
        /// 获取或设置选择框的特定变换行为。
        /// </summary>
        internal TransformBehavior Behavior { get; set; }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            PermittedTransforms permitted = SelectedElements.GetPermittedTransform();
            // True as soon as any one element's permitted transforms include
            // Ignored_rotate_texture.
            bool isAllAppearingRotated = SelectedElements.Select(x => x.GetPermittedTransform()).Any(x=>x.HasFlag(PermittedTransforms.Ignored_rotate_texture));
            // True only when every element's rotation differs from 0 by more than 1e-05.
            bool isAllRotated = SelectedElements.All(x => !Nearly.Equals(x.Rotation, 0, 1e-05));
            _canScale =  permitted.HasFlag(PermittedTransforms.SizableAll)||
                         permitted.HasFlag(PermittedTransforms.Ignored_rotate_texture);
            // Proxy is used when scaling is allowed, no element carries Ignored_rotate_texture,
            // and at least one element is unrotated.
            _useProxy = _canScale &&
                        !isAllAppearingRotated && 
                        !isAllRotated;
            
            // If the first element's settings disable element transform, the proxy path is forced
            // regardless of the checks above.
            _useProxy = !SelectedElements.First().GetSettings<ElementBoardSettings>().IsElementTransformEnabled || _useProxy;
            if (!_useProxy)
            {
                _collector = UIPerformance.GetPerformanceCollector(SelectedElements.First())
                    .StartElementOperations("Transform", "Transform", SelectedElements);
            }

            _transformer = Transformer.GetTransformer(CurrentSlide);
            _transformer.StartTransform(SelectionOperator, Behavior);

            // The adapter is required on both paths; completion and cancel call it
            // unconditionally.
            _adapter = GetAdapter(AssociatedObject);

            if (_adapter == null)
            {
                throw new InvalidOperationException("当指定选择框控制点以 RenderTransform 模式变换时，需同时指定 Adapter 的附加属性。");
            }

            _adapter.NotifyStarted(new TransformRoutedEventArgs(Transformer.TransformStartedEvent,
                CurrentSlide, SelectedElements,
                Behavior, TransformBehavior.Sizable));
            // Captured once and used as the fixed reference for every delta of this drag.
            _originBounds = ((ISlideLayeredOperator)SelectionOperator).Bounds;

            _lastBounds = _originBounds;
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            if (_useProxy)
            {
                // The proxy path behaves like SelectionBoxScaleAction, passing the cumulative
                // offset.
                _transformer.PerformTransform(e.OffsetToOrigin);
                return;
            }
            _collector?.CollectUIDelay(System.Windows.Threading.DispatcherPriority.Background);
            // ExpandBounds also works from the cumulative offset, so newBounds describes the whole
            // drag so far.
            Rect newBounds = ExpandBounds(e.OffsetToOrigin);
            Point center;
            switch (Behavior)
            {
                case TransformBehavior.ScaleTopLeft: // 左上角变换。
                    center = _originBounds.BottomRight;
                    break;
                case TransformBehavior.ScaleTopRight: // 右上角变换。
                    center = _originBounds.BottomLeft;
                    break;
                case TransformBehavior.ScaleBottomRight: // 右下角变换。
                    center = _originBounds.TopLeft;
                    break;
                case TransformBehavior.ScaleBottomLeft: // 左下角变换。
                    center = _originBounds.TopRight;
                    break;
                // Edge handles return here, so on the direct path they do nothing.
                default:
                    return;
            }
            // The ratio is incremental: the larger axis factor of the new bounds divided by that
            // of the previous bounds, so the product over all deltas is the total factor. E.g.
            // original 100×50, last 120×55 gives max(1.2, 1.1) = 1.2; new 150×60 gives max(1.5,
            // 1.2) = 1.5; ratio 1.5 / 1.2 = 1.25.
            double ratio = Math.Max(newBounds.Width / _originBounds.Width, newBounds.Height / _originBounds.Height)
                / Math.Max(_lastBounds.Width / _originBounds.Width, _lastBounds.Height / _originBounds.Height);

            ManipulationDelta delta = new ManipulationDelta(default, 0, _canScale ?
                new Vector(ratio, ratio) : new Vector(1, 1), new Vector(0, 0));

            // Becomes the base for the next delta's ratio.
            _lastBounds = newBounds;

            // Scales the bounds about the corner opposite the dragged one, captured as center
            // above.
            _adapter.Apply((bounds, rotation) =>
            {
                Transformer.Transform(ref bounds, ref rotation, delta, center);
                return Tuple.Create(bounds, rotation);
            }, permitted => Tuple.Create(delta, center));
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            // Ends performance collection, if it ran, before the transform is completed.
            _collector?.End();
            _collector = null;

            _transformer.CompleteTransform(false);

            _adapter.NotifyCompleted();
            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());

            _adapter = null;
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            // A null adapter means no drag is in progress, or the drag already completed.
            if (_adapter == null)
            {
                return;
            }

            _collector?.End();
            _collector = null;

            _transformer.CompleteTransform(true);

            _adapter.NotifyCompleted();
            CurrentSlide.GetSelectionOperators().ForEach(x => x.OnSelectionUpdated());
            _adapter = null;
        }

        /// <summary>
        /// Computes the bounds the dragged handle gives from the cumulative offset, keeping width
        /// and height at least 1. Left and top handles subtract the offset, and right and bottom
        /// handles add it.
        /// </summary>
        private Rect ExpandBounds(Vector offset)
        {
            switch (Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    {
                        // E.g. width 100 with offset.X 120 gives 100 - 120 < 1, so offset.X
                        // becomes 99 and the width 100 - 99 = 1.
                        if (_originBounds.Width - offset.X < MinSize.Width)
                        {
                            offset.X = _originBounds.Width - MinSize.Width;
                        }

                        return _originBounds.Expand(-offset.X, 0, 0, 0);
                    }
                case TransformBehavior.ScaleTopLeft: // 左上角变换。
                    {
                        // 如果缩放后的大小小于最小尺寸，则不允许缩放。
                        if (_originBounds.Width - offset.X < MinSize.Width)
                        {
                            offset.X = _originBounds.Width - MinSize.Width;
                        }

                        if (_originBounds.Height - offset.Y < MinSize.Height)
                        {
                            offset.Y = _originBounds.Height - MinSize.Height;
                        }

                        return _originBounds.Expand(-offset.X, -offset.Y, 0, 0);
                    }
                case TransformBehavior.ScaleTopCenter:
                    {
                        if (_originBounds.Height - offset.Y < MinSize.Height)
                        {
                            offset.Y = _originBounds.Height - MinSize.Height;
                        }

                        return _originBounds.Expand(0, -offset.Y, 0, 0);
                    }
                case TransformBehavior.ScaleTopRight: // 右上角变换。
                    {
                        // 如果缩放后的大小小于最小尺寸，则不允许缩放。
                        if (_originBounds.Width + offset.X < MinSize.Width)
                        {
                            // E.g. width 100 with offset.X -150 gives 100 - 150 < 1, so offset.X
                            // becomes -99 and the width 100 - 99 = 1.
                            offset.X = MinSize.Width - _originBounds.Width;
                        }

                        if (_originBounds.Height - offset.Y < MinSize.Height)
                        {
                            offset.Y = _originBounds.Height - MinSize.Height;
                        }

                        return _originBounds.Expand(0, -offset.Y, offset.X, 0);
                    }
                case TransformBehavior.ScaleRightCenter:
                    {
                        if (_originBounds.Width + offset.X < MinSize.Width)
                        {
                            offset.X = MinSize.Width - _originBounds.Width;
                        }

                        return _originBounds.Expand(0, 0, offset.X, 0);
                    }
                case TransformBehavior.ScaleBottomRight: // 右下角变换。
                    {
                        // 如果缩放后的大小小于最小尺寸，则不允许缩放。
                        if (_originBounds.Width + offset.X < MinSize.Width)
                        {
                            offset.X = MinSize.Width - _originBounds.Width;
                        }

                        if (_originBounds.Height + offset.Y < MinSize.Height)
                        {
                            offset.Y = MinSize.Height - _originBounds.Height;
                        }

                        return _originBounds.Expand(0, 0, offset.X, offset.Y);
                    }
                case TransformBehavior.ScaleBottomCenter:
                    {
                        if (_originBounds.Height + offset.Y < MinSize.Height)
                        {
                            offset.Y = MinSize.Height - _originBounds.Height;
                        }

                        return _originBounds.Expand(0, 0, 0, offset.Y);
                    }
                case TransformBehavior.ScaleBottomLeft: // 左下角变换。
                    {
                        // 如果缩放后的大小小于最小尺寸，则不允许缩放。
                        if (_originBounds.Width - offset.X < MinSize.Width)
                        {
                            offset.X = _originBounds.Width - MinSize.Width;
                        }

                        if (_originBounds.Height + offset.Y < MinSize.Height)
                        {
                            offset.Y = MinSize.Height - _originBounds.Height;
                        }

                        return _originBounds.Expand(-offset.X, 0, 0, offset.Y);
                    }
            }

            // Rotate and any other behavior not handled above return the start bounds unchanged.
            return _originBounds;
        }
    }
}
