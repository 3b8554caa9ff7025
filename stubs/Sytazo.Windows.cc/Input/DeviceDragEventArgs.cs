// Stand-in for Sytazo.Windows.Input.DeviceDragEventArgs (the maker's WPF library).
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// A drag of a pointer over an element.
    /// </summary>
    public class DeviceDragEventArgs : EventArgs
    {
        private readonly InputEventArgs _origin;

        public DeviceDragEventArgs(InputEventArgs origin) => _origin = origin;

        public Point GetPosition(IInputElement relativeTo) => _origin switch
        {
            MouseEventArgs mouse => mouse.GetPosition(relativeTo),
            TouchEventArgs touch => touch.GetTouchPoint(relativeTo).Position,
            StylusEventArgs stylus => stylus.GetPosition(relativeTo),
            _ => new Point()
        };
    }
}
