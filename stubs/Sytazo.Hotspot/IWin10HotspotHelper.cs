// Stand-in for Sytazo.Hotspot.IWin10HotspotHelper: what the Windows 10 hotspot plug-in (003) implements.
using System.Threading.Tasks;

namespace Sytazo.Hotspot
{
    public interface IWin10HotspotHelper
    {
        Task<HotspotStatus> GetHotSpotStatusAsync();

        Task<(string ssid, string password)> GetHotSpotSSIDAndPasswordAsync();

        Task<bool> StartHotSpotAsync();

        void StartWifiDirectHotSpot(string ssid, string password);
    }
}
