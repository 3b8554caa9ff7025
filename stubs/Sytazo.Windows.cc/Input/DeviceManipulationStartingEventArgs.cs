// Stand-in for Sytazo.Windows.Input.DeviceManipulationStartingEventArgs (the maker's WPF library).
using System;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    public class DeviceManipulationStartingEventArgs : EventArgs
    {
        public DeviceManipulationStartingEventArgs(ManipulationStartingEventArgs originEventArgs) => OriginEventArgs = originEventArgs;

        public ManipulationStartingEventArgs OriginEventArgs { get; }

        public VirtualDeviceType VirtualType => OriginEventArgs.Device is StylusDevice ? VirtualDeviceType.Pen : VirtualDeviceType.Touch;
    }
}
