// Stand-in for Sytazo.Paint.Framework.Helpers.PointerInput3 (the maker's whiteboard framework).
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework.Helpers
{
    /// <summary>
    /// Drag input (mouse, touch, stylus) of a 3D element.
    /// </summary>
    public class PointerInput3<T> where T : UIElement3D
    {
        private readonly T _element;
        private bool _dragging;

        public PointerInput3(T element)
        {
            _element = element;
            _element.MouseDown += (s, e) =>
            {
                _dragging = _element.CaptureMouse();
                DragStarted?.Invoke(_element, new DeviceDragEventArgs(e));
                e.Handled = HandleOrignalArgs;
            };
            _element.MouseMove += (s, e) =>
            {
                if (_dragging)
                {
                    DragDelta?.Invoke(_element, new DeviceDragEventArgs(e));
                }
            };
            _element.MouseUp += (s, e) =>
            {
                if (_dragging)
                {
                    _dragging = false;
                    _element.ReleaseMouseCapture();
                    DragCompleted?.Invoke(_element, new DeviceDragEventArgs(e));
                    e.Handled = HandleOrignalArgs;
                }
            };
        }

        /// <summary>
        /// Whether the original input events are marked handled.
        /// </summary>
        public bool HandleOrignalArgs { get; set; }

        private event EventHandler<DeviceDragEventArgs>? DragStarted;

        private event EventHandler<DeviceDragEventArgs>? DragDelta;

        private event EventHandler<DeviceDragEventArgs>? DragCompleted;

        public void AddPointerDragStartedHandler(EventHandler<DeviceDragEventArgs> handler) => DragStarted += handler;

        public void AddPointerDragDeltaHandler(EventHandler<DeviceDragEventArgs> handler) => DragDelta += handler;

        public void AddPointerDragCompletedHandler(EventHandler<DeviceDragEventArgs> handler) => DragCompleted += handler;
    }
}
