using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;

namespace Sytazo.IxvaVex.Tests.PhotoShows;

[CollectionDefinition(Name, DisableParallelization = true)]
public class PhotoShowsCollection
{
    public const string Name = "PhotoShows";
}

/// <summary>
/// A phone connection that keeps what the PC sends it.
/// </summary>
internal sealed class PhoneClient(string id) : ICommunicationClient
{
    public List<JObject> Sent { get; } = new();

    public string ClientIdentifier => id;
    public IPEndPoint LocalEndPoint { get; } = new(IPAddress.Loopback, 0);
    public IPEndPoint RemoteEndPoint { get; } = new(IPAddress.Loopback, 0);
    public bool Connected => true;
    public event EventHandler? Stopped { add { } remove { } }

    public Task<bool> Send(Message message)
    {
        lock (Sent)
        {
            Sent.Add(JObject.Parse(JsonConvert.SerializeObject(message)));
        }

        return Task.FromResult(true);
    }

    public Task<bool> Send(string data, Message? message = null) => Task.FromResult(true);
    public void Start() { }
    public void Stop() { }

    /// <summary>
    /// The content ids sent under the photo-show group.
    /// </summary>
    public List<int> SentIds()
    {
        lock (Sent)
        {
            return Sent.Where(x => (int)x["messageId"]! == MessageTypeGroup.PhotoShows).Select(x => (int)x["content"]!["id"]!).ToList();
        }
    }
}

internal sealed class PhoneSessions : IClientManager
{
    private readonly List<IClient> _clients = new();

    public event EventHandler<ClientChangedEventArgs>? ClientChanged { add { } remove { } }

    public void Add(ICommunicationClient client) => _clients.Add(new Phone(client));

    public List<IClient> GetClients() => _clients;

    public IClient? GetByCommunicationClient(ICommunicationClient communicationClient) =>
        _clients.FirstOrDefault(x => x.CommunicationClient == communicationClient);

    private sealed class Phone(ICommunicationClient client) : IClient
    {
        public ICommunicationClient CommunicationClient => client;
        public string AppCode => "";
        public ClientType Type => ClientType.SIAVelsatecApp;
        public string Name => client.ClientIdentifier;
        public string ID => client.ClientIdentifier;
        public string Uid => client.ClientIdentifier;
        public void Disconnect(DisconnectReason disconnectReason) { }
    }
}

/// <summary>
/// A phone's reverse tunnel: each call connects to the phone's local HTTP peer.
/// </summary>
internal sealed class PhoneTunnel(IPEndPoint phone) : INetworkPenetrationManager, INetworkPenetrationServer
{
    public INetworkPenetrationServer? GetByClient(ICommunicationClient client) => this;
    public IPEndPoint LocalEndPoint => phone;
    public void Start() { }
    public void Stop() { }

    public async Task<TcpClient?> GetTcpClientAsync()
    {
        var client = new TcpClient();
        await client.ConnectAsync(phone);
        return client;
    }
}
