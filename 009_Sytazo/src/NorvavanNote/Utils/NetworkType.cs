using System;

namespace Sytazo.NorvavanNote.Utils
{
    /// <summary>
    /// The kind of a network. The low 16 bits hold the adapter kind (Eth or Wlan); the other
    /// members are flags above them.
    /// </summary>
    [Flags]
    public enum NetworkType
    {
        Eth = 1,
        Wlan = 2,
        Hostnet = 1 << 16,
        SoftAP = 1 << 17,
        HotSpot = 1 << 18,
        Netcom = 1 << 19,
        MobileHotspot = 1 << 20,
    }
}
