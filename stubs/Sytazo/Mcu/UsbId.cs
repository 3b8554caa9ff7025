// Stand-in for Sytazo.Mcu: the ids of a USB device.
namespace Sytazo.Mcu
{
    public class UsbId
    {
        public UsbId(int pid, int vid, string key)
        {
            Pid = pid;
            Vid = vid;
            Key = key;
        }

        public int Pid { get; }

        public int Vid { get; }

        public string Key { get; }
    }
}
