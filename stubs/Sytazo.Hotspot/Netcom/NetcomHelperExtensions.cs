// Stand-in for the hotspot members of Sytazo.Hotspot.Netcom.NetcomHelper: there is no Netcom module
// here, so it reports not supported and fetches nothing.
using System.Threading.Tasks;
using Sytazo.NorvavanNote.Utils;

namespace Sytazo.Hotspot.Netcom
{
    public static class NetcomHelperExtensions
    {
        public static Task<bool> CheckIsSupported(this NetcomHelper helper) => Task.FromResult(false);

        public static Task<HotspotStatus> GetHotSpotStatusAsync(this NetcomHelper helper) => Task.FromResult(HotspotStatus.Unknown);

        public static Task<bool> StartHotSpotAsync(this NetcomHelper helper) => Task.FromResult(false);

        public static Task<NetcomInfo?> FetchNetcomHotSpotInfo(this NetcomHelper helper) => Task.FromResult<NetcomInfo?>(null);

        public static Task<NetcomInfo?> FetchNetcomWifiInfo(this NetcomHelper helper) => Task.FromResult<NetcomInfo?>(null);
    }
}
