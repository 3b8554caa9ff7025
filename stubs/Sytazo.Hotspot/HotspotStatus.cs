// Stand-in for Sytazo.Hotspot.HotspotStatus: the values equal those of WinRT's TetheringOperationalState.
namespace Sytazo.Hotspot
{
    public enum HotspotStatus
    {
        Unknown = 0,
        On = 1,
        Off = 2,
        InTransition = 3,
    }
}
