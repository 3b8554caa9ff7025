// Stand-in for Sytazo.Windows.Input.DeviceManipulationDeltaEventArgs (the maker's WPF library).
using System;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    public class DeviceManipulationDeltaEventArgs : EventArgs
    {
        public DeviceManipulationDeltaEventArgs(ManipulationDeltaEventArgs originEventArgs) => OriginEventArgs = originEventArgs;

        public ManipulationDeltaEventArgs OriginEventArgs { get; }

        public VirtualDeviceType VirtualType => OriginEventArgs.Device is StylusDevice ? VirtualDeviceType.Pen : VirtualDeviceType.Touch;
    }
}
