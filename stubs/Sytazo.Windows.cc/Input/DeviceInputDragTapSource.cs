// Stand-in for Sytazo.Windows.Input.DeviceInputDragTapSource (the maker's WPF library).
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// Reports drags (after the tolerance is passed) of the mouse, touch points and stylus on an element.
    /// </summary>
    public class DeviceInputDragTapSource : DeviceInputSource
    {
        private readonly DeviceInputDoubleDifferentialValue _tolerance;
        private readonly bool _handled;
        private DeviceInputDragEventHandler? _started;
        private DeviceInputDragEventHandler? _delta;
        private DeviceInputDragEventHandler? _completed;
        private Point? _origin;
        private Point _last;
        private bool _dragging;

        public DeviceInputDragTapSource(UIElement element, DeviceInputDoubleDifferentialValue tolerance, bool handled = false) : base(element)
        {
            _tolerance = tolerance;
            _handled = handled;
        }

        public event EventHandler<DeviceInputStartingEventArgs>? InputStarting;

        public event EventHandler<DeviceInputCompletedEventArgs>? InputCompleted;

        public event EventHandler<DeviceInputDragEventArgs>? Tapped;

        public void Attach(DeviceInputDragEventHandler started, DeviceInputDragEventHandler delta, DeviceInputDragEventHandler completed)
        {
            _started = started;
            _delta = delta;
            _completed = completed;
            Element.MouseLeftButtonDown += OnDown;
            Element.MouseMove += OnMove;
            Element.MouseLeftButtonUp += OnUp;
        }

        /// <summary>
        /// Ends the current input without completing a drag.
        /// </summary>
        public void Cancel()
        {
            _origin = null;
            _dragging = false;
            Element.ReleaseMouseCapture();
        }

        public void Detach()
        {
            Element.MouseLeftButtonDown -= OnDown;
            Element.MouseMove -= OnMove;
            Element.MouseLeftButtonUp -= OnUp;
            _started = _delta = _completed = null;
        }

        private Point GetPosition(MouseEventArgs e) => e.GetPosition(Container ?? Element);

        private void OnDown(object sender, MouseButtonEventArgs e)
        {
            var position = GetPosition(e);
            var starting = new DeviceInputStartingEventArgs(DeviceType.Mouse, DeviceButton.Primary, position);
            InputStarting?.Invoke(this, starting);
            if (starting.Cancel)
            {
                return;
            }

            _origin = _last = position;
            _dragging = false;
            Element.CaptureMouse();
            e.Handled = _handled;
        }

        private void OnMove(object sender, MouseEventArgs e)
        {
            if (_origin is not Point origin)
            {
                return;
            }

            var position = GetPosition(e);
            if (!_dragging)
            {
                if ((position - origin).Length < _tolerance.Mouse)
                {
                    return;
                }

                _dragging = true;
                _started?.Invoke(this, new DeviceInputDragEventArgs(0, DeviceType.Mouse, DeviceButton.Primary, origin, origin, origin));
            }

            _delta?.Invoke(this, new DeviceInputDragEventArgs(0, DeviceType.Mouse, DeviceButton.Primary, origin, _last, position));
            _last = position;
        }

        private void OnUp(object sender, MouseButtonEventArgs e)
        {
            if (_origin is not Point origin)
            {
                return;
            }

            var position = GetPosition(e);
            var args = new DeviceInputDragEventArgs(0, DeviceType.Mouse, DeviceButton.Primary, origin, _last, position);
            if (_dragging)
            {
                _completed?.Invoke(this, args);
            }
            else
            {
                Tapped?.Invoke(this, args);
            }

            _origin = null;
            _dragging = false;
            Element.ReleaseMouseCapture();
            InputCompleted?.Invoke(this, new DeviceInputCompletedEventArgs(DeviceType.Mouse, DeviceButton.Primary, position));
        }
    }
}
