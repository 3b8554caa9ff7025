// Stand-in for Sytazo.Mcu: the outcome of recognizing the device.
namespace Sytazo.Mcu
{
    public class HardwareRecognizeResult
    {
        public SuccessLevel SuccessLevel { get; set; }

        public override string ToString() => $"SuccessLevel={SuccessLevel}";
    }
}
