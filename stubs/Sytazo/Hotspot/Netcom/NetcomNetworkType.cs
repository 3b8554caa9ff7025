// Stand-in for Sytazo.Hotspot.Netcom: the mode of the Netcom network module.
namespace Sytazo.Hotspot.Netcom
{
    public enum NetcomNetworkType
    {
        unknown,
        hotspot,
        wlanap,
    }
}
