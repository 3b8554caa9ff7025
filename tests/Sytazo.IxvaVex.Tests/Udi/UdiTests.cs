using System.Net;
using System.Net.ServerSentEvents;
using Newtonsoft.Json.Linq;
using Sytazo.IxvaVex.Hosts.UdiHub;
using Sytazo.Udi;
using Sytazo.Udi.Client;
using Sytazo.Udi.Service;

namespace Sytazo.IxvaVex.Tests.Udi;

// One class: UdiConstants holds the endpoints the client and service connect to, so these tests run one at a time.
public class UdiTests
{
    private const string OneKeyOutOfClass = "/v1/velsatec/launcher/onekey/outofclass";
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task ClientReceivesSubscribedEventsUntilTheHubCloses()
    {
        await using var hub = await StartHub();
        var client = new UdiClient("app-key", new QuietLogger());
        var connected = Signal(h => client.SSEConnected += (_, _) => h());
        var disconnected = Signal(h => client.SSEDisconnected += (_, _) => h());
        var received = new List<SseItem<string>>();
        client.SSEMessageReceived += (_, item) =>
        {
            lock (received) received.Add(item);
        };

        // As 011 ClientManager may do: subscribed before the stream is up, sent on connect.
        Assert.True(await client.SubscribeEvent(OneKeyOutOfClass));
        client.StartSSE();
        await connected.WaitAsync(Wait);
        Assert.True(await client.SubscribeEvent("second"));
        Assert.True(await client.UnsubscribeEvent("second"));

        hub.Publish("second", "dropped");
        hub.Publish("never-subscribed", "dropped");
        // The subscriptions held before connecting are re-sent just after SSEConnected; publish until they are in.
        await WaitUntil(() => { hub.Publish(OneKeyOutOfClass, "{}"); lock (received) return received.Count > 0; });

        lock (received) Assert.All(received, item => Assert.Equal(OneKeyOutOfClass, item.EventType));
        Assert.Equal("{}", received[0].Data);

        await hub.DisposeAsync();
        await disconnected.WaitAsync(Wait);
        Assert.False(client.IsSSEConnect);
    }

    [Fact]
    public async Task GetStringGivesNullForARefusedCall()
    {
        await using var hub = await StartHub(token: "app-key");
        var client = new UdiClient("other-key", new QuietLogger());

        // 015 reads a null list as "no widgets".
        Assert.Null(await client.GetStringAsync("/v1/residentsidebar/miniapps/get"));
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/v1/residentsidebar/miniapps/get"))!.StatusCode);
    }

    [Fact]
    public async Task ServiceRegistersAndAnswersRequestsRoutedByTheHub()
    {
        await using var hub = await StartHub();
        var service = new UdiService("app-key", new QuietLogger());
        var connected = Signal(h => service.Connected += (_, _) => h());
        var disconnected = Signal(h => service.Disconnected += (_, _) => h());
        var subscribed = new TaskCompletionSource<string>();
        service.ServiceSubscribed += (_, s) => subscribed.TrySetResult(s.Subscribe);
        service.ServiceRequested += async (_, request) =>
            await service.Response(request.MakeResponse(new JObject { ["action"] = request.Action, ["got"] = request.Data }
                .ToString(Newtonsoft.Json.Formatting.None)));

        await service.Register(new UdiRegisterApiInfo(new List<UdiRegisterApiItem>
        {
            new() { Topic = "/v1/test/echo", GetEnabled = true, SetEnabled = true },
            new() { Topic = "/v1/test/changed", NotifyEnabled = true },
        }) { ServiceName = "test" });
        await connected.WaitAsync(Wait);
        Assert.True(service.IsConnect);

        var client = new UdiClient("app-key", new QuietLogger());
        var answer = JObject.Parse((await client.PostStringAsync("/v1/test/echo", "{\"a\":1}"))!);
        Assert.Equal("POST", answer["action"]!.Value<string>());
        Assert.Equal("{\"a\":1}", answer["got"]!.Value<string>());

        // A client subscribing to the service's topic is told to the service, and its notifies reach the client.
        var clientConnected = Signal(h => client.SSEConnected += (_, _) => h());
        var notified = new TaskCompletionSource<SseItem<string>>();
        client.SSEMessageReceived += (_, item) => notified.TrySetResult(item);
        client.StartSSE();
        await clientConnected.WaitAsync(Wait);
        Assert.True(await client.SubscribeEvent("/v1/test/changed"));
        Assert.Equal("/v1/test/changed", await subscribed.Task.WaitAsync(Wait));
        await service.Notify(UdiServiceNotify.MakeNotify("/v1/test/changed", "{\"on\":true}"));
        var item = await notified.Task.WaitAsync(Wait);
        Assert.Equal(("/v1/test/changed", "{\"on\":true}"), (item.EventType, item.Data));

        await hub.DisposeAsync();
        await disconnected.WaitAsync(Wait);
        Assert.False(service.IsConnect);
    }

    [Fact]
    public async Task ServiceRegistersAgainOnItsOpenConnection()
    {
        await using var hub = await StartHub();
        var service = new UdiService("app-key", new QuietLogger());
        await service.Register(new UdiRegisterApiInfo(new List<UdiRegisterApiItem> { new() { Topic = "/v1/test/first", GetEnabled = true } }));

        // The read loop already owns the connection; the second response must still reach Register.
        await service.Register(new UdiRegisterApiInfo(new List<UdiRegisterApiItem> { new() { Topic = "/v1/test/second", GetEnabled = true } }))
            .WaitAsync(Wait);
        Assert.True(service.IsConnect);
    }

    private static async Task<UdiHubServer> StartHub(string? token = null)
    {
        string name = "udi-test-" + Guid.NewGuid().ToString("N");
        string client = OperatingSystem.IsWindows() ? name + ".c" : Path.Combine(Path.GetTempPath(), name + ".c");
        string service = OperatingSystem.IsWindows() ? name + ".s" : Path.Combine(Path.GetTempPath(), name + ".s");
        UdiConstants.UdiClientWindowsPipeName = UdiConstants.UdiClientLinuxSocketPath = client;
        UdiConstants.UdiServiceWindowsPipeName = UdiConstants.UdiServiceLinuxSocketPath = service;

        var hub = new UdiHubServer { ClientEndpoint = client, ServiceEndpoint = service, Token = token };
        await hub.StartAsync();
        return hub;
    }

    private static Task Signal(Action<Action> subscribe)
    {
        var raised = new TaskCompletionSource();
        subscribe(() => raised.TrySetResult());
        return raised.Task;
    }

    private static async Task WaitUntil(Func<bool> done)
    {
        for (var start = DateTime.UtcNow; !done(); await Task.Delay(50))
        {
            Assert.True(DateTime.UtcNow - start < Wait, "Timed out.");
        }
    }

    private class QuietLogger : ILogger
    {
        public void Info(string message, Exception? exception = null) { }
        public void Warn(string message, Exception? exception = null) { }
        public void Error(string message, Exception? exception = null) { }
    }
}
