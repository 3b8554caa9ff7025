using System.Collections.Generic;
using Sytazo.NorvavanNote.Utils;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The networks a phone can use to reach this PC, the Wi-Fi or hotspot to join, and the
    /// pairing QR string built from them.
    /// </summary>
    public class ConnectionInfo
    {
        public List<NetworkInfo>? CurrentNetworks { get; set; }

        public NetworkInfo? WifiNetworkInfo { get; set; }

        public NetworkInfo? HotSpotNetworkInfo { get; set; }

        public bool HasHotSpot { get; set; }

        public bool HasLocalNetwork { get; set; }

        public bool IsHotSpotOn { get; set; }

        public bool IsPreferHotSpot { get; set; }

        public string? Ssid { get; set; }

        public string? Pass { get; set; }

        public string? QrCodeString { get; set; }
    }
}
