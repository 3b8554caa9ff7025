using System.Net;
using System.Net.Sockets;
using Hosts.LocalAi;
using TorleBex;
using TorleBex.Models;

namespace Sytazo.IxvaVex.Tests.TorleBex;

/// <summary>
/// Runs <see cref="VelsatecAiService"/> against the local AI service replacement on a free port of 127.0.0.1.
/// </summary>
public class VelsatecAiServiceTests
{
    private const string AppId = "NorvavanScreenPerception";
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task CCSAgentIsQueriedAndItsChangeArrivesAsAnEvent()
    {
        var port = FreePort();
        using var server = new LocalAiServer(port);
        using var service = NewService(port);
        var connected = new TaskCompletionSource<bool>();
        var changed = new TaskCompletionSource<CCSServiceChangedInfo>();
        service.ConnectionStatusChanged += (_, e) => connected.TrySetResult(e.IsConnected);
#pragma warning disable CS0618
        service.CCSAgentChanged += (_, e) => changed.TrySetResult(e.Info);

        var subscribed = await service.SubscribeCCSAgentChangedEventAsync(true, CancellationToken.None);
        await server.AddCCSAgentAsync(new CCSAgentInfo { Id = "ccs-1", Address = "127.0.0.1", Port = 9000 });
        var agent = await service.GetCurrentCCSAgentAsync(CancellationToken.None);
#pragma warning restore CS0618

        Assert.True(await connected.Task.WaitAsync(Timeout));
        Assert.True(service.IsServiceAvailable());
        Assert.True(subscribed.IsSuccess);
        Assert.Equal("ccs-1", (await changed.Task.WaitAsync(Timeout)).CCSAgent?.Id);
        Assert.Equal(9000, agent.Data?.Port);
    }

    [Fact]
    public async Task ServiceIsActivatedOnTheCurrentAgentAndReportsItsStatus()
    {
        var port = FreePort();
        using var server = new LocalAiServer(port);
        await server.AddCCSAgentAsync(new CCSAgentInfo { Id = "ccs-1", Address = "127.0.0.1", Port = 9000 });
        using var service = NewService(port);
        var request = new GetServiceActivationStatusRequestParams { AppId = AppId, ServiceId = AppId };

        var before = await service.GetServiceActivationStatus(request, CancellationToken.None);
        var activated = await service.ActivateService(new ActivateServiceRequestParams { AppId = AppId, ServiceId = AppId }, CancellationToken.None);
        var after = await service.GetServiceActivationStatus(request, CancellationToken.None);

        Assert.False(before.Data!.IsActivated);
        Assert.True(activated.Data!.IsActivated);
        Assert.Equal(("ccs-1", true), (after.Data!.CCSId, after.Data.IsActivated));
    }

    [Fact]
    public async Task RequestsWithoutTheServiceFailAtOnceWithoutData()
    {
        using var service = NewService(FreePort());

        var nodes = await service.GetAllEffectiveCCSNodes(new GetServiceActivationStatusRequestParams { AppId = AppId, ServiceId = AppId })
            .WaitAsync(Timeout);

        Assert.False(service.IsServiceAvailable());
        Assert.False(nodes.IsSuccess);
        Assert.Null(nodes.Data);
    }

    private static VelsatecAiService NewService(int port)
        => new(new WebSocketContext { Uri = new Uri($"ws://127.0.0.1:{port}/") }, new NullLogger());

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private sealed class NullLogger : IVelsatecAiLogger
    {
        public void Info(string message) { }

        public void Error(string message) { }

        public void Error(string message, Exception exception) { }

        public void Info(string[] tags, string message) { }

        public void Error(string[] tags, string message) { }

        public void Error(string[] tags, string message, Exception exception) { }
    }
}
