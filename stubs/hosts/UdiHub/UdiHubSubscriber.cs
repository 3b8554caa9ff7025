// Stands in for the UDI hub's record of one SSE client: the events subscribed under its uuid and its open stream.
using System.Collections.Concurrent;
using System.Net.ServerSentEvents;
using System.Threading.Channels;

namespace Sytazo.IxvaVex.Hosts.UdiHub;

internal class UdiHubSubscriber
{
    public ConcurrentDictionary<string, byte> Events { get; } = new();

    /// <summary>
    /// The open event stream, or null while the client is not connected.
    /// </summary>
    public Channel<SseItem<string>>? Stream { get; set; }
}
