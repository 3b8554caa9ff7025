/*
 * Converts primary-button device input on an element inside a selection box into rounded drag
 * events, and raises them again through its own events. OnInputStarting picks a rounding precision
 * from the slide's content scale. Each drag callback then rounds positions to that precision and
 * rebuilds the event args, measuring movement from the rounded origin and from the last reported
 * point. While a drag runs, key handlers on the selection operator let Escape cancel it, and a
 * change in a modifier key raises the last delta again. The fields _digits, _originPosition,
 * _lastPosition, _isDragging and _lastDragArgs carry state from one callback to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class SelectionBoxAction : DeviceAction
    {
        /// <summary>
        /// Stays null until Tolerance is first read, which then fills it with DefaultTolerance.
        /// </summary>
        DeviceInputDoubleDifferentialValue _tolerance;
        DeviceInputDragTapSource _deviceEventInput;
        /// <summary>
        /// Number of decimal places used to round every drag position. OnInputStarting sets it from
        /// the content scale.
        /// </summary>
        int _digits;
        Point _originPosition;
        Point _lastPosition;
        bool _isDragging;
        /// <summary>
        /// A move is ignored when both rounded coordinates change by less than this amount.
        /// </summary>
        const double DoubleTolerance = .1;
        /// <summary>
        /// Holds the most recent delta args, so a modifier key change can raise DragDelta again
        /// without new pointer input.
        /// </summary>
        DeviceInputDragEventArgs _lastDragArgs;

        /// <summary>
        /// Holds the same values as the DefaultValue attribute on Tolerance.
        /// </summary>
        public static readonly DeviceInputDoubleDifferentialValue DefaultTolerance =
            new DeviceInputDoubleDifferentialValue(1, 16, 4);

        /// <summary>
        /// Walks the visual tree again on each access, and throws when no ancestor is an
        /// ISelectionBox.
        /// </summary>
        public ISelectionBox SelectionBox => FindSelectionBox(AssociatedObject);

        internal ISelectionOperator SelectionOperator => FindSelectionOperator(AssociatedObject);

        public IList<Element> SelectedElements => SelectionBox.SelectedElements;

        /// <summary>
        /// Finds the slide through the first selected element, so First throws when the selection
        /// is empty.
        /// </summary>
        protected Slide CurrentSlide => Slide.GetSlide(SelectedElements.First());

        [Pure, NotNull]
        private static ISelectionBox FindSelectionBox([NotNull] DependencyObject element)
        {
            // The search starts at the parent of the element, so the element itself is never
            // returned even if it implements ISelectionBox. The original element is kept only for
            // the exception message.
            DependencyObject source = element;
            while (element is not null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                if (parent is ISelectionBox selectionBox)
                {
                    return selectionBox;
                }

                element = parent;
            }

            throw new InvalidOperationException("附加选择框行为的元素必须在选择框上，请使用 ISelectionBox 标记一个元素是选择框类型。" +
                                                $"Element: {source?.GetType().Name}");
        }

        [Pure, NotNull]
        private static ISelectionOperator FindSelectionOperator([NotNull] DependencyObject element)
        {
            // The selection box found above also serves as the operator, through a direct cast.
            ISelectionOperator selectionOperator = (ISelectionOperator) FindSelectionBox(element);
            if (selectionOperator is null)
            {
                throw new InvalidOperationException("选择框不在一个可以呈现并操作的容器中。");
            }

            return selectionOperator;
        }

        [NotNull]
        private UIElement EventHost => (UIElement) (object) AssociatedObject;

        /// <summary>
        /// 获取或设置用于确定移动而不取消的指针的容差。
        /// </summary>
        /// <exception cref="ArgumentException"><see cref="DeviceInputDoubleDifferentialValue.Mouse"/> 小于 <c>0</c> 或 <see cref="DeviceInputDoubleDifferentialValue.Touch"/> 小于 <c>0</c> 或 <see cref="DeviceInputDoubleDifferentialValue.Stylus"/> 小于 <c>0</c></exception>
        [DefaultValue(typeof(DeviceInputDoubleDifferentialValue), "1, 16, 4")]
        public DeviceInputDoubleDifferentialValue Tolerance
        {
            // Returns the shared default instance until a value is assigned.
            get => _tolerance ?? (_tolerance = DefaultTolerance);
            set
            {
                // Each of the three device values is checked on its own; zero is allowed.
                if (value.Mouse < 0 || value.Touch < 0 || value.Stylus < 0)
                {
                    throw new ArgumentException("容差值必须大于或等于 0。");
                }

                _tolerance = value;
            }
        }

        /// <inheritdoc />
        protected override void OnAttached()
        {
            // Detaching any earlier source first means that attaching again does not leave two
            // sources raising events.
            _deviceEventInput?.Detach();

            // The tolerance is read here, when the behavior attaches.
            _deviceEventInput = new DeviceInputDragTapSource(EventHost, Tolerance, false);
            _deviceEventInput.Attach(OnDragStarted, OnDragDelta, OnDragCompleted);
            _deviceEventInput.InputStarting += OnInputStarting;
            _deviceEventInput.InputCompleted += OnInputCompleted;
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            _deviceEventInput.Detach();
        }

        private void OnInputStarting(object sender, DeviceInputStartingEventArgs e)
        {
            if (e.Button is DeviceButton.Primary)
            {
                // When the element is no longer on a slide, the scale falls back to 1 and an error
                // is logged instead of throwing.
                Slide slide = CurrentSlide;
                double scale;
                if (slide is null)
                {
                    scale = 1;
                    Element firstElement = SelectedElements.First();
                    Sytazo.Diagnostics.Trace.Tracer.Error($"选择框拖动过程，发现元素 {firstElement.GetType().FullName} 已经不在页面上", "选择框");
                }
                else
                {
                    scale = Board.GetContentScale(slide);
                }

                // Higher zoom gives finer rounding. A scale of 1.2 rounds to whole units, 4 rounds
                // to 0.1, and 20 rounds to 0.01.
                if (scale <= 1.5)
                {
                    _digits = 0;
                }
                else if (scale <= 10)
                {
                    _digits = 1;
                }
                else
                {
                    _digits = 2;
                }

                // The Adorner becomes the input container, and focus moves to the operator so its
                // preview key handlers receive Escape and modifier keys during the drag.
                _deviceEventInput.Container = ((UIElement) SelectionOperator).VisualAncestor<Adorner>();
                ((UIElement) SelectionOperator).Focus();

                OnStarting();
            }
        }

        private void OnInputCompleted(object sender, DeviceInputCompletedEventArgs e)
        {
            if (e.Button is DeviceButton.Primary)
            {
                _isDragging = false;
                // A cancelled input raises Canceled instead of Completed.
                if (e.VirtualType is VirtualDeviceType.Cancelled)
                {
                    OnCanceled();
                    return;
                }

                OnCompleted();
            }
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            if (e.Button is DeviceButton.Primary)
            {
                // With one decimal place, a press at (10.46, 3.21) gives the origin (10.5, 3.2).
                double originX = Math.Round(e.Position.X, _digits);
                double originY = Math.Round(e.Position.Y, _digits);
                _originPosition = new Point(originX, originY);
                _lastPosition = _originPosition;
                // The start args use the rounded origin as both start and current point, with zero
                // total and zero incremental vectors.
                e = new DeviceInputDragEventArgs(e.Id, e.Type, e.Button, _originPosition, _originPosition, new Vector(),
                    new Vector());

                ((UIElement) SelectionOperator).PreviewKeyDown += Operator_KeyPress;
                ((UIElement) SelectionOperator).PreviewKeyUp += Operator_KeyPress;
                // The finally block sets _isDragging even when a DragStarted handler throws, so
                // the key handlers still react.
                try
                {
                    OnDragStarted(e);
                }
                finally
                {
                    _isDragging = true;
                }
            }
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            // 当前有底层容器已经支持多指操作转到该行为进行进行多指操作的处理，所以在该行为上不进行处理。
            if (TouchHelper.GetTouchPointsCount() > 1)
            {
                return;
            }

            if (e.Button is DeviceButton.Primary)
            {
                double nowX = Math.Round(e.Position.X, _digits);
                double nowY = Math.Round(e.Position.Y, _digits);
                // Positions that round to the same value as the last reported point are dropped.
                // With zero digits, 12.3 and 12.4 both round to 12 and raise nothing.
                if (Math.Abs(_lastPosition.X - nowX) < DoubleTolerance &&
                    Math.Abs(_lastPosition.Y - nowY) < DoubleTolerance)
                {
                    return;
                }

                Point location = new Point(nowX, nowY);
                // Args carry the total offset from the origin and the step from the last point.
                // With origin (10,10), last point (12,10) and new point (15,11), the total is
                // (5,1) and the step is (3,1).
                e = new DeviceInputDragEventArgs(e.Id, e.Type, e.Button, _originPosition, location,
                    location - _originPosition, location - _lastPosition);
                _lastPosition = location;
                _lastDragArgs = e;
                OnDragDelta(e);
            }
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            if (e.Button is DeviceButton.Primary)
            {
                // Completion skips the small-move filter and keeps the incoming VirtualType, so
                // the cancel check below sees the original state.
                double nowX = Math.Round(e.Position.X, _digits);
                double nowY = Math.Round(e.Position.Y, _digits);
                Point location = new Point(nowX, nowY);
                e = new DeviceInputDragEventArgs(e.Id, e.Type, e.Button, _originPosition, location,
                    location - _originPosition, location - _lastPosition)
                    {
                        VirtualType = e.VirtualType
                    };

                ((UIElement) SelectionOperator).PreviewKeyDown -= Operator_KeyPress;
                ((UIElement) SelectionOperator).PreviewKeyUp -= Operator_KeyPress;
                // Cleared before the cancel branch, so later key presses do not raise deltas after
                // any kind of end.
                _isDragging = false;
                if (e.VirtualType is VirtualDeviceType.Cancelled)
                {
                    OnCanceled();
                    return;
                }

                OnDragCompleted(e);
            }
        }

        private void Operator_KeyPress(object sender, KeyEventArgs e)
        {
            // Auto-repeat while a key is held is ignored, so a modifier raises at most one refresh
            // for each press or release.
            if (e.IsRepeat)
            {
                return;
            }

            // Escape with no modifiers cancels the input source even when no drag is active. This
            // check runs before the _isDragging check.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                _deviceEventInput.Cancel();
            }

            if (!_isDragging)
            {
                return;
            }

            // note 修饰键按下或抬起时，重新触发拖拽以刷新结果
            int keyValue = (int) e.Key;
            // The key values cover the Shift and Ctrl keys named in the comment. Alt is checked
            // through SystemKey because WPF reports Alt as a system key.
            if (keyValue is >= 116 and <= 119 // LeftShift RightShift LeftCtrl RightCtrl
                || e.SystemKey is Key.LeftAlt or Key.RightAlt)
            {
                // Raising the stored args again lets handlers read the live modifier state through
                // WithCtrl, WithShift and WithAlt and compute the result again at the same
                // position.
                if (_lastDragArgs is not null)
                {
                    OnDragDelta(_lastDragArgs);
                }
            }
        }

        /// <summary>
        /// Reads the live keyboard state on each access rather than a value saved at drag start.
        /// </summary>
        protected static bool WithCtrl => Keyboard.Modifiers.HasFlag(ModifierKeys.Control);

        protected static bool WithShift => Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

        protected static bool WithAlt => Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);

        /// <summary>
        /// 当选中元素被拖拽时进行触发。
        /// </summary>
        public event EventHandler Starting;

        /// <summary>
        /// 当选中元素选中元素集被更新时进行触发。
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// 当操作被取消时进行触发
        /// </summary>
        public event EventHandler Canceled;

        /// <summary>
        /// 当开始拖拽时进行触发
        /// </summary>
        public event DeviceInputDragEventHandler DragStarted;

        /// <summary>
        /// Receives rounded, filtered args. It is also raised again with the last args whenever a
        /// modifier key is pressed or released during a drag.
        /// </summary>
        public event DeviceInputDragEventHandler DragDelta;

        public event DeviceInputDragEventHandler DragCompleted;

        private void OnStarting()
        {
            Starting?.Invoke(this, EventArgs.Empty);
        }

        private void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        private void OnCanceled()
        {
            Canceled?.Invoke(this, EventArgs.Empty);
        }

        private void OnDragStarted(DeviceInputDragEventArgs e)
        {
            DragStarted?.Invoke(this, e);
        }

        private void OnDragDelta(DeviceInputDragEventArgs e)
        {
            DragDelta?.Invoke(this, e);
        }

        private void OnDragCompleted(DeviceInputDragEventArgs e)
        {
            DragCompleted?.Invoke(this, e);
        }
    }
}
