using System.Net;
using System.Reflection;
using System.Threading.Channels;
using dotnetCampus.ApplicationStartupManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sytazo.Cli;
using Sytazo.Composition;
using Sytazo.Configurations.Core;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Communication;
using Sytazo.IxvaVex.Communication.SocketServer;
using Sytazo.IxvaVex.CommonAssistant;
using Sytazo.IxvaVex.Hosts.UdiHub;
using Sytazo.IxvaVex.TeacherTabletAssistant;
using Sytazo.IxvaVex.WebRtcAssistant;
using Sytazo.Udi;

namespace Sytazo.IxvaVex.Tests.Communication;

/// <summary>
/// The program's start for 008, 011, 015 and 006 as Program runs it, with the Foundation's SIA set by a
/// dynamic task and a UDI hub on a temporary socket. The container, SIA and UdiConstants are
/// process-wide, so these tests run alone.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class CommunicationCollection : ICollectionFixture<CommunicationProgram>
{
    public const string Name = "Communication";
}

public sealed class CommunicationProgram : IAsyncLifetime
{
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    public UdiHubServer Hub { get; private set; } = null!;

    public FileConfigurationRepo Configs { get; private set; } = null!;

    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "comm-" + Guid.NewGuid().ToString("N"));

    public TestConnectionWindowManager ConnectionWindow { get; } = new();

    public TestCollection Collection { get; } = new();

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Folder);
        var socket = Path.Combine(Folder, "udi.c");
        UdiConstants.UdiClientWindowsPipeName = UdiConstants.UdiClientLinuxSocketPath = socket;
        Hub = new UdiHubServer { ClientEndpoint = socket, ServiceEndpoint = Path.Combine(Folder, "udi.s") };
        await Hub.StartAsync();

        Container.Current = new Container();
        Container.Current.Set<IConnectionWindowManager>(() => ConnectionWindow);
        Configs = ConfigurationFactory.FromFile(Path.Combine(Folder, "test.sconfig"));
        var assemblies = new[] { typeof(CommunicationContainerExporter).Assembly, typeof(CommonAssistantContainerExporter).Assembly, typeof(TeacherTabletAssistantContainerExporter).Assembly, typeof(WebRtcAssistantContainerExporter).Assembly };
        var exporter = new AssemblyMetadataExporter(assemblies);
        var errors = new List<Exception>();
        await new StartupManager(CommandLine.Parse(Array.Empty<string>()), Configs, e =>
            {
                errors.Add(e);
                return Task.CompletedTask;
            })
            .AddDynamicStartupTask(new DynamicStartupTask(c =>
            {
                // Stands in for the Foundation tasks (017), which publish SIA.
                TestSia.Set(c.Configs, Folder, Collection);
                return Task.CompletedTask;
            }, "Foundation", "ContainerStartup", StartupScheduler.Default, StartupCriticalLevel.Critical))
            .UseCriticalNodes("Foundation", "CoreUI", "UI", "AppReady", "StartupCompleted")
            .AddStartupTaskMetadataCollector(exporter.ExportStartupTasks)
            .Run();
        Assert.Empty(errors);
    }

    public async Task DisposeAsync()
    {
        await Hub.DisposeAsync();
    }

    /// <summary>
    /// A phone connected to the PC's static port, shaken hands with the current QR token.
    /// </summary>
    public async Task<Phone> ConnectPhoneAsync(string uid = "u1", bool shakeHands = true)
    {
        var phone = await Phone.ConnectAsync(Container.Current.Get<ISocketServerManager>().StaticPort);
        if (shakeHands)
        {
            var token = Container.Current.Get<IQrcodeTokenProvider>().GetCurrentToken();
            var reply = await phone.RequestAsync(99999, 9001, 9002, new { ClientName = "phone", ClientId = "1", Uid = uid, Token = token });
            Assert.Equal(0, (int)reply["content"]!["body"]!["Result"]!);
        }

        return phone;
    }
}

/// <summary>
/// The phone's end of a connection, over 008's own TCP client.
/// </summary>
public sealed class Phone : IDisposable
{
    private readonly TcpCommunicationClient _client;
    private readonly Channel<JObject> _received = Channel.CreateUnbounded<JObject>();
    private readonly TaskCompletionSource _stopped = new(TaskCreationOptions.RunContinuationsAsynchronously);

    private Phone(TcpCommunicationClient client)
    {
        _client = client;
        _client.PacketReceived += (_, e) => _received.Writer.TryWrite(JObject.Parse(e.Data));
        _client.Stopped += (_, _) => _stopped.TrySetResult();
    }

    public Task Stopped => _stopped.Task;

    public static async Task<Phone> ConnectAsync(int port)
    {
        var client = new TcpCommunicationClient(IPAddress.Loopback, port);
        await client.Connect();
        var phone = new Phone(client);
        client.Start();
        return phone;
    }

    public Task SendAsync(int messageId, int contentId, object? body, string? traceId = null)
        => _client.Send(JsonConvert.SerializeObject(new { messageId, fromAppCode = "SIAVelsatecApp", traceId, content = new { id = contentId, body } }));

    public async Task<JObject> ReceiveAsync(int contentId)
    {
        using var timeout = new CancellationTokenSource(CommunicationProgram.Wait);
        while (true)
        {
            var message = await _received.Reader.ReadAsync(timeout.Token);
            if ((int)message["content"]!["id"]! == contentId)
            {
                return message;
            }
        }
    }

    public async Task<JObject> RequestAsync(int messageId, int contentId, int replyId, object? body)
    {
        await SendAsync(messageId, contentId, body);
        return await ReceiveAsync(replyId);
    }

    public void Dispose() => _client.Stop();
}

/// <summary>
/// The connection window: counts how often it is shown and minimised.
/// </summary>
public class TestConnectionWindowManager : IConnectionWindowManager
{
    public int Shown;
    public int Minimized;

    public event EventHandler? IsConnectionWindowShowingChanged;

    public bool IsConnectionWindowShowing { get; private set; }

    public Task<bool> ShowConnectionWindow()
    {
        Interlocked.Increment(ref Shown);
        IsConnectionWindowShowing = true;
        IsConnectionWindowShowingChanged?.Invoke(this, EventArgs.Empty);
        return Task.FromResult(true);
    }

    public Task<bool> CloseConnectionWindow() => Task.FromResult(true);

    public Task<bool> MinimizeConnectionWindow()
    {
        Interlocked.Increment(ref Minimized);
        IsConnectionWindowShowing = false;
        return Task.FromResult(true);
    }
}
