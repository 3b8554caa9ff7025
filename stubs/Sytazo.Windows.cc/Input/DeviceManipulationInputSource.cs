// Stand-in for Sytazo.Windows.Input.DeviceManipulationInputSource (the maker's WPF library).
using System;
using System.Windows;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// Forwards the manipulation events of an element with the device that raised them.
    /// </summary>
    public class DeviceManipulationInputSource
    {
        private readonly UIElement _element;

        public DeviceManipulationInputSource(UIElement element)
        {
            _element = element;
            _element.ManipulationStarting += (s, e) => ManipulationStarting?.Invoke(this, new DeviceManipulationStartingEventArgs(e));
            _element.ManipulationDelta += (s, e) => ManipulationDelta?.Invoke(this, new DeviceManipulationDeltaEventArgs(e));
            _element.ManipulationCompleted += (s, e) => ManipulationCompleted?.Invoke(this, new DeviceManipulationCompletedEventArgs(e));
        }

        public event EventHandler<DeviceManipulationStartingEventArgs>? ManipulationStarting;

        public event EventHandler<DeviceManipulationDeltaEventArgs>? ManipulationDelta;

        public event EventHandler<DeviceManipulationCompletedEventArgs>? ManipulationCompleted;
    }
}
