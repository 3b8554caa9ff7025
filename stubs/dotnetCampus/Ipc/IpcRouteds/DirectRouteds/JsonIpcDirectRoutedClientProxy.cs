// Stand-in for dotnetCampus.Ipc: sends JSON requests and notifications to one peer by routed path.
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dotnetCampus.Ipc.IpcRouteds.DirectRouteds
{
    public class JsonIpcDirectRoutedClientProxy
    {
        private readonly PeerProxy _peer;

        public JsonIpcDirectRoutedClientProxy(PeerProxy peer)
        {
            _peer = peer;
        }

        public async Task<T?> GetResponseAsync<T>(string routedPath, object obj)
        {
            var response = JObject.Parse(Encoding.UTF8.GetString(await _peer.GetResponseAsync(Encode(routedPath, obj)).ConfigureAwait(false)));
            if (response.Value<string>("error") is { } error)
            {
                throw new InvalidOperationException($"{_peer.PeerName} failed on {routedPath}: {error}");
            }

            return response["body"] is { } body ? body.ToObject<T>() : default;
        }

        public Task NotifyAsync(string routedPath, object obj) => _peer.NotifyAsync(Encode(routedPath, obj));

        private static byte[] Encode(string routedPath, object obj)
            => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { path = routedPath, body = obj }));
    }
}
