// Stand-in for Sytazo.Windows.Input.DeviceManipulationCompletedEventArgs (the maker's WPF library).
using System;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    public class DeviceManipulationCompletedEventArgs : EventArgs
    {
        public DeviceManipulationCompletedEventArgs(ManipulationCompletedEventArgs originEventArgs) => OriginEventArgs = originEventArgs;

        public ManipulationCompletedEventArgs OriginEventArgs { get; }

        public VirtualDeviceType VirtualType => OriginEventArgs.Device is StylusDevice ? VirtualDeviceType.Pen : VirtualDeviceType.Touch;
    }
}
