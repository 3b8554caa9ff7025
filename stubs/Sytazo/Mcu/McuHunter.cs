// Stand-in for Sytazo.Mcu: finds the board's MCU among the USB devices; no device here, so none is found.
using System.Collections.Generic;

namespace Sytazo.Mcu
{
    public static class McuHunter
    {
        public static List<UsbId> DefineDeviceMcu { get; } = new();

        public static List<UsbId> FindAll() => new();
    }
}
