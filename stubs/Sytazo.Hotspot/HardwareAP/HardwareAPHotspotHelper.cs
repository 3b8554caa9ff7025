// Stand-in for Sytazo.Hotspot.HardwareAP.HardwareAPHotspotHelper: drives a vendor's hardware access
// point; there is none here, so it reports not supported.
using System.Threading.Tasks;

namespace Sytazo.Hotspot.HardwareAP
{
    public class HardwareAPHotspotHelper
    {
        public Task<bool> CheckIsSupported() => Task.FromResult(false);

        public Task<HotspotStatus> GetHotSpotStatusAsync() => Task.FromResult(HotspotStatus.Unknown);

        public Task<(string? ssid, string? password)> GetHotSpotSSIDAndPasswordAsync() => Task.FromResult<(string?, string?)>((null, null));

        public Task<string?> GetHotSpotIPAsync() => Task.FromResult<string?>(null);
    }
}
