// Stand-in for Sytazo.Hotspot.Netcom: talks to the Netcom network module; there is none here, so
// communication never starts.
using System.Threading.Tasks;

namespace Sytazo.Hotspot.Netcom
{
    public class NetcomHelper
    {
        public Task<bool> StartCommunication() => Task.FromResult(false);

        public void StopCommunication()
        {
        }

        public Task<string> FetchNetcomIp() => Task.FromResult<string>(null!);

        public Task<NetcomNetworkType> FetchNetcomNetworkType() => Task.FromResult(NetcomNetworkType.unknown);
    }
}
