using System.Collections.Concurrent;
using System.Net;
using System.Reflection;
using dotnetCampus.ApplicationStartupManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sytazo.Cli;
using Sytazo.Composition;
using Sytazo.Configurations.Core;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Communication;
using Sytazo.IxvaVex.Communication.Startup;
using Sytazo.IxvaVex.Tests.Communication;
using Sytazo.IxvaVex.WebRtcAssistant;

namespace Sytazo.IxvaVex.Tests.WebRtc;

[CollectionDefinition(Name, DisableParallelization = true)]
public class WebRtcCollection
{
    public const string Name = "WebRtc";
}

/// <summary>
/// 006's signalling as the program starts it: 008's dispatcher, then the phone sessions (a list
/// standing in for 011's client manager), then WebRtcAssistantStartup. A start with an offer goes
/// on to the WPF mirror window, which doesn't load here, so none is sent. The container is
/// process-wide, so these tests run alone.
/// </summary>
[Collection(WebRtcCollection.Name)]
public class WebRtcSignallingTests : IAsyncLifetime
{
    private readonly TestClientManager _clients = new();
    private readonly TestCollection _events = new();
    private readonly ConcurrentQueue<string> _errors = new();
    private readonly Action<LogLevel, string, Exception?>? _writer = Log.Writer;
    private MessageDispatcher _dispatcher = null!;

    public async Task InitializeAsync()
    {
        Container.Current = new Container();
        SIA.SetCollection(_events);
        Log.Writer = (level, message, exception) =>
        {
            if (level >= LogLevel.Error)
            {
                _errors.Enqueue(message + exception);
            }
        };
        var configs = ConfigurationFactory.FromFile(Path.Combine(Path.GetTempPath(), $"webrtc-{Guid.NewGuid():N}.sconfig"));
        var failures = new List<Exception>();
        await new StartupManager(CommandLine.Parse(Array.Empty<string>()), configs, e =>
            {
                failures.Add(e);
                return Task.CompletedTask;
            })
            .UseCriticalNodes("Foundation", "CoreUI", "UI", "AppReady", "StartupCompleted")
            .AddStartupTaskMetadataCollector(() => new[]
            {
                Attributed<MessageDispatcherStartup>(),
                new StartupTaskMetadata("CommonAssistantStartup", () => new ClientManagerStartup(_clients), "UI", new[] { "Foundation" }, StartupCriticalLevel.Fatal),
                Attributed<WebRtcAssistantStartup>(),
            })
            .Run();
        Assert.Empty(failures);
        _dispatcher = (MessageDispatcher)Container.Current.Get<IMessageDispatcher>();
    }

    public Task DisposeAsync()
    {
        Log.Writer = _writer;
        return Task.CompletedTask;
    }

    [Fact]
    public void ProtocolVersionIsAnswered()
    {
        var phone = _clients.Connect("u1");

        Send(phone, 701, new { }, "t-1");

        var reply = phone.Single(702);
        Assert.Equal(7, (int)reply["messageId"]!);
        Assert.Equal("t-1", (string?)reply["traceId"]);
        Assert.Equal(1, (int)reply["content"]!["body"]!["version"]!);
    }

    [Fact]
    public void StartWithoutOfferIsAnsweredMinusOneAndKeepsTheSessionForItsSender()
    {
        var owner = _clients.Connect("u1");
        var other = _clients.Connect("u2");

        Send(owner, 711, new { iceServers = new object[0] }, "t-1");
        Send(other, 711, new { offer = "v=0" }, "t-2");
        Send(owner, 711, new { offer = "" }, "t-3");

        Assert.Equal(new[] { "Rtc_Receive_Start_Mirror", "Rtc_Receive_Start_Mirror" }, _events.Events);
        Assert.Equal(new[] { -1, -1 }, owner.Replies(712).Select(r => (int)r["content"]!["body"]!["code"]!));
        var refused = other.Single(712)["content"]!["body"]!;
        Assert.Equal(-3, (int)refused["code"]!);
        Assert.Equal("t-2", (string?)refused["traceId"]);
        Assert.False(string.IsNullOrEmpty((string?)refused["reason"]));
    }

    [Fact]
    public void CandidatesOrientationAndEndOfAnotherPhoneAreIgnored()
    {
        var owner = _clients.Connect("u1");
        var other = _clients.Connect("u2");
        Send(owner, 711, new { }, "t-1");

        Send(other, 713, new { candidates = new[] { "candidate:1 1 udp 1 192.0.2.1 5000 typ host" } });
        Send(other, 721, new { orientation = 3 });
        Send(other, 715, new { });
        Send(other, 711, new { offer = "v=0" }, "t-2");

        Assert.Empty(MirrorCalls());
        Assert.Equal(-3, (int)other.Single(712)["content"]!["body"]!["code"]!);
    }

    [Fact]
    public void OwnersCandidatesAndEndReachTheMirrorAndTheEndFreesTheSession()
    {
        var owner = _clients.Connect("u1");
        var other = _clients.Connect("u2");
        Send(owner, 711, new { }, "t-1");

        Send(owner, 713, new { candidates = new[] { "candidate:1 1 udp 1 192.0.2.1 5000 typ host" } });
        Send(owner, 715, new { });
        Send(other, 711, new { }, "t-2");

        Assert.Equal(new[] { "AddCandidates", "EndMirror" }, MirrorCalls());
        Assert.Equal(-1, (int)other.Single(712)["content"]!["body"]!["code"]!);
    }

    [Fact]
    public void OwnersDisconnectFreesTheSession()
    {
        var owner = _clients.Connect("u1");
        var other = _clients.Connect("u2");
        Send(owner, 711, new { }, "t-1");

        // The handler frees the session, then ends the mirror, which needs WPF (absent here).
        Assert.Contains("MirrorManager.EndMirror", Record.Exception(() => _clients.Disconnect(owner))?.StackTrace);
        Send(other, 711, new { }, "t-2");

        Assert.Equal(-1, (int)other.Single(712)["content"]!["body"]!["code"]!);
    }

    /// <summary>
    /// The MirrorManager methods the handlers called. Each stops at once here, as it needs the WPF
    /// mirror window, and the dispatcher logs that.
    /// </summary>
    private string[] MirrorCalls()
        => _errors.Select(e => System.Text.RegularExpressions.Regex.Match(e, @"MirrorManager\.(\w+)\(")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// A message of the mini-app's group 7, the literal MirrorManager also sends with.
    /// </summary>
    private void Send(TestPhone phone, int contentId, object body, string? traceId = null)
        => _dispatcher.DispatchMessage(phone, JsonConvert.SerializeObject(new { messageId = 7, fromAppCode = "SIAVelsatecApp", traceId, content = new { id = contentId, body } }));

    private static StartupTaskMetadata Attributed<T>() where T : StartupTask, new()
        => StartupTaskMetadata.FromAttribute(typeof(T), typeof(T).GetCustomAttribute<StartupTaskAttribute>()!, () => new T());

    /// <summary>
    /// Stands in for 011's CommonAssistantStartup: publishes the phone sessions.
    /// </summary>
    private class ClientManagerStartup(IClientManager clients) : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            Container.Current.Set(() => clients);
            return CompletedTask;
        }
    }
}

/// <summary>
/// The phones that have shaken hands, as 011's client manager lists them.
/// </summary>
public class TestClientManager : IClientManager
{
    private readonly List<IClient> _clients = new();

    public event EventHandler<ClientChangedEventArgs>? ClientChanged;

    public TestPhone Connect(string uid)
    {
        var phone = new TestPhone(uid);
        _clients.Add(phone.Client);
        ClientChanged?.Invoke(this, new ClientChangedEventArgs(new[] { phone.Client }, Array.Empty<IClient>()));
        return phone;
    }

    public void Disconnect(TestPhone phone)
    {
        _clients.Remove(phone.Client);
        ClientChanged?.Invoke(this, new ClientChangedEventArgs(Array.Empty<IClient>(), new[] { phone.Client }));
    }

    public List<IClient> GetClients() => _clients.ToList();

    public IClient? GetByCommunicationClient(ICommunicationClient communicationClient)
        => _clients.FirstOrDefault(c => c.CommunicationClient == communicationClient);
}

/// <summary>
/// A mini-app phone's connection; keeps what the PC sends it.
/// </summary>
public class TestPhone : ICommunicationClient
{
    private readonly ConcurrentQueue<JObject> _sent = new();

    public TestPhone(string uid)
    {
        Client = new TestClient(this, uid);
    }

    public IClient Client { get; }

    public IEnumerable<JObject> Replies(int contentId) => _sent.Where(m => (int)m["content"]!["id"]! == contentId);

    public JObject Single(int contentId) => Assert.Single(Replies(contentId));

    public string ClientIdentifier => Client.Uid;
    public IPEndPoint LocalEndPoint { get; } = new(IPAddress.Loopback, 49638);
    public IPEndPoint RemoteEndPoint { get; } = new(IPAddress.Loopback, 50000);
    public bool Connected => true;
    public event EventHandler? Stopped;

    public Task<bool> Send(Message message)
    {
        _sent.Enqueue(JObject.FromObject(message));
        return Task.FromResult(true);
    }

    public Task<bool> Send(string data, Message? message = null)
    {
        _sent.Enqueue(JObject.Parse(data));
        return Task.FromResult(true);
    }

    public void Start()
    {
    }

    public void Stop() => Stopped?.Invoke(this, EventArgs.Empty);

    private record TestClient(ICommunicationClient CommunicationClient, string Uid) : IClient
    {
        public string AppCode => "SIAVelsatecApp";
        public ClientType Type => ClientType.Mini;
        public string Name => Uid;
        public string ID => Uid;
        public void Disconnect(DisconnectReason disconnectReason) => CommunicationClient.Stop();
    }
}
