// Stand-in for dotnetCampus.Ipc: JSON request/response and notify handlers by routed path over an IpcProvider.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading.Tasks;
using dotnetCampus.Ipc.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dotnetCampus.Ipc.IpcRouteds.DirectRouteds
{
    public class JsonIpcDirectRoutedProvider
    {
        private readonly ConcurrentDictionary<string, Func<JToken?, JsonIpcDirectRoutedContext, Task<object?>>> _requestHandlers = new();
        private readonly ConcurrentDictionary<string, Action<JToken?>> _notifyHandlers = new();

        public JsonIpcDirectRoutedProvider(IpcProvider ipcProvider)
        {
            IpcProvider = ipcProvider;
            ipcProvider.RequestHandler = OnRequestAsync;
            ipcProvider.NotifyHandler = OnNotify;
        }

        public IpcProvider IpcProvider { get; }

        public void StartServer() => IpcProvider.StartServer();

        public void AddNotifyHandler<T>(string routedPath, Action<T> handler)
            => _notifyHandlers[routedPath] = body => handler(body is null ? default! : body.ToObject<T>()!);

        public void AddRequestHandler<TRequest, TResponse>(string routedPath, Func<TRequest, JsonIpcDirectRoutedContext, Task<TResponse>> handler)
            => _requestHandlers[routedPath] = async (body, context) => await handler(body is null ? default! : body.ToObject<TRequest>()!, context).ConfigureAwait(false);

        public async Task<JsonIpcDirectRoutedClientProxy> GetAndConnectClientAsync(string serverPeerName)
            => new(await IpcProvider.GetAndConnectToPeerAsync(serverPeerName).ConfigureAwait(false));

        private async Task<byte[]> OnRequestAsync(string peerName, byte[] message)
        {
            object response;
            try
            {
                var (path, body) = Decode(message);
                response = _requestHandlers.TryGetValue(path, out var handler)
                    ? new { body = await handler(body, new JsonIpcDirectRoutedContext(peerName)).ConfigureAwait(false) }
                    : new { error = $"No handler for {path}." };
            }
            catch (Exception e)
            {
                response = new { error = e.Message };
            }

            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
        }

        private void OnNotify(string peerName, byte[] message)
        {
            try
            {
                var (path, body) = Decode(message);
                if (_notifyHandlers.TryGetValue(path, out var handler))
                {
                    handler(body);
                }
            }
            catch (Exception e)
            {
                Sytazo.IO.Log.Error($"[Ipc] {IpcProvider.IpcServerName} failed on a notification from {peerName}", e);
            }
        }

        private static (string Path, JToken? Body) Decode(byte[] message)
        {
            var json = JObject.Parse(Encoding.UTF8.GetString(message));
            var body = json["body"];
            return (json.Value<string>("path") ?? "", body is null || body.Type == JTokenType.Null ? null : body);
        }
    }
}
