// Stand-in for Sytazo.Mcu: checks whether this machine is the maker's device; no device here.
namespace Sytazo.Mcu
{
    public static class HardwareDeviceRegisterRecognizer
    {
        public static HardwareRecognizeResult CheckIsSytazoDevice() => new() { SuccessLevel = SuccessLevel.None };
    }
}
