// Stand-in for Sytazo.Mcu: a HID connection to the MCU; no device here, so nothing connects.
namespace Sytazo.Mcu
{
    public class Usb
    {
        public bool Connect(int vid, int pid, string key) => false;

        public bool Write(byte[] data) => false;

        public bool Read(int length, out byte[] data)
        {
            data = new byte[0];
            return false;
        }

        public void Disconnect()
        {
        }
    }
}
