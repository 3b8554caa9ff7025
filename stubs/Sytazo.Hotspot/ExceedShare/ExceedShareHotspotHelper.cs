// Stand-in for Sytazo.Hotspot.ExceedShare.ExceedShareHotspotHelper: drives the ExceedShare hotspot
// tool; there is none here, so it reports not supported.
using System.Threading.Tasks;

namespace Sytazo.Hotspot.ExceedShare
{
    public class ExceedShareHotspotHelper
    {
        public Task<bool> CheckIsSupported() => Task.FromResult(false);

        public Task<HotspotStatus> GetHotSpotStatusAsync() => Task.FromResult(HotspotStatus.Unknown);

        public Task<bool> StartHotSpotAsync() => Task.FromResult(false);

        public Task<(string? ssid, string? password)> GetHotSpotSSIDAndPasswordAsync() => Task.FromResult<(string?, string?)>((null, null));

        public Task<string?> GetHotSpotIPAsync() => Task.FromResult<string?>(null);
    }
}
