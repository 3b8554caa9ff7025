// Stands in for the board's UDI hub: HTTP + SSE events for UdiClient, the line-based service hub for UdiService,
// and the resident sidebar's mini-app routes.
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Net.ServerSentEvents;
using System.Net.Sockets;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sytazo.Udi;

namespace Sytazo.IxvaVex.Hosts.UdiHub;

public class UdiHubServer : IAsyncDisposable
{
    private const string RegisterRequest = "/v1/udi/service/register";

    private readonly ConcurrentDictionary<string, UdiHubSubscriber> _subscribers = new();
    private readonly ConcurrentDictionary<string, UdiHubServiceConnection> _topics = new();
    private readonly CancellationTokenSource _stopping = new();
    private WebApplication? _app;
    private Socket? _serviceSocket;

    /// <summary>
    /// Named pipe (Windows) or Unix socket path (elsewhere) the HTTP side listens on; UdiClient connects to it.
    /// </summary>
    public string ClientEndpoint { get; init; } = OperatingSystem.IsWindows()
        ? UdiConstants.UdiClientWindowsPipeName
        : UdiConstants.UdiClientLinuxSocketPath;

    /// <summary>
    /// Named pipe (Windows) or Unix socket path (elsewhere) of the service hub; UdiService connects to it.
    /// </summary>
    public string ServiceEndpoint { get; init; } = OperatingSystem.IsWindows()
        ? UdiConstants.UdiServiceWindowsPipeName
        : UdiConstants.UdiServiceLinuxSocketPath;

    /// <summary>
    /// The app key clients and services must send; null accepts any.
    /// </summary>
    public string? Token { get; init; }

    public TimeSpan ResponseTimeout { get; init; } = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Sidebar mini-apps, each {"id", "name"}, served by /v1/residentsidebar/miniapps/get.
    /// </summary>
    public JArray Widgets { get; init; } = new();

    /// <summary>
    /// Ids opened through /v1/residentsidebar/miniapps/open, in order.
    /// </summary>
    public ConcurrentQueue<string> OpenedWidgets { get; } = new();

    public async Task StartAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
        if (OperatingSystem.IsWindows())
        {
            builder.WebHost.UseNamedPipes();
        }
        builder.WebHost.ConfigureKestrel(o =>
        {
            if (OperatingSystem.IsWindows())
            {
                o.ListenNamedPipe(ClientEndpoint);
            }
            else
            {
                File.Delete(ClientEndpoint);
                o.ListenUnixSocket(ClientEndpoint);
            }
        });

        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            string auth = context.Request.Headers.Authorization.ToString();
            if (!auth.StartsWith("Bearer ") || Token is not null && auth["Bearer ".Length..] != Token)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next(context);
        });
        app.MapGet("/v1/udi/events/subscribe/{uuid}", SubscribeStream);
        app.MapPost(UdiConstants.AddSingleEventUrl, context => ChangeEvents(context, "event", true));
        app.MapPost(UdiConstants.AddMultiEventsUrl, context => ChangeEvents(context, "events", true));
        app.MapPost(UdiConstants.RemoveEventUrl, context => ChangeEvents(context, "events", false));
        app.MapGet("/v1/residentsidebar/miniapps/get", context =>
            context.Response.WriteAsync(Widgets.ToString(Formatting.None)));
        app.MapPost("/v1/residentsidebar/miniapps/open", OpenWidget);
        // Every other path is a topic some UdiService registered.
        app.Map("/{**topic}", ForwardToService);
        await app.StartAsync();
        _app = app;

        StartServiceHub();
    }

    /// <summary>
    /// Pushes an event to every connected client that subscribed to it.
    /// </summary>
    public void Publish(string eventName, string data)
    {
        foreach (var subscriber in _subscribers.Values)
        {
            if (subscriber.Events.ContainsKey(eventName))
            {
                subscriber.Stream?.Writer.TryWrite(new SseItem<string>(data, eventName));
            }
        }
    }

    public async ValueTask DisposeAsync()
    {
        _stopping.Cancel();
        _serviceSocket?.Dispose();
        foreach (var subscriber in _subscribers.Values)
        {
            subscriber.Stream?.Writer.TryComplete();
        }
        var app = _app;
        _app = null;
        if (app is not null)
        {
            await app.DisposeAsync();
        }
    }

    #region Events

    private async Task SubscribeStream(HttpContext context)
    {
        var subscriber = _subscribers.GetOrAdd((string)context.Request.RouteValues["uuid"]!, _ => new UdiHubSubscriber());
        var stream = Channel.CreateUnbounded<SseItem<string>>();
        subscriber.Stream?.Writer.TryComplete();
        subscriber.Stream = stream;

        context.Response.ContentType = "text/event-stream";
        context.Response.Headers.CacheControl = "no-cache";
        await context.Response.StartAsync();
        await context.Response.Body.FlushAsync();
        try
        {
            await SseFormatter.WriteAsync(stream.Reader.ReadAllAsync(context.RequestAborted), context.Response.Body,
                context.RequestAborted);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            if (subscriber.Stream == stream)
            {
                subscriber.Stream = null;
            }
        }
    }

    private async Task ChangeEvents(HttpContext context, string key, bool add)
    {
        JObject body;
        try
        {
            body = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
        }
        catch (JsonException)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }

        string? uuid = body["uuid"]?.Value<string>();
        var names = body[key] is JArray array ? array.Values<string>().ToList() : new List<string?> { body[key]?.Value<string>() };
        if (uuid is null || names.Any(n => n is null))
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }

        var subscriber = _subscribers.GetOrAdd(uuid, _ => new UdiHubSubscriber());
        foreach (string name in names!)
        {
            bool wasWanted = IsSubscribed(name);
            if (add)
            {
                subscriber.Events.TryAdd(name, 0);
            }
            else
            {
                subscriber.Events.TryRemove(name, out _);
            }

            // The service owning the topic hears when its first subscriber comes and its last one goes.
            if (wasWanted != IsSubscribed(name) && _topics.TryGetValue(name, out var service))
            {
                await service.SendAsync((add ? "subscribe" : "unsubscribe", name), ("id", Guid.NewGuid().ToString()));
            }
        }
        await context.Response.WriteAsync("{}");
    }

    private bool IsSubscribed(string eventName) => _subscribers.Values.Any(s => s.Events.ContainsKey(eventName));

    #endregion

    #region Sidebar

    private async Task OpenWidget(HttpContext context)
    {
        string? id;
        try
        {
            id = JObject.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())["id"]?.Value<string>();
        }
        catch (JsonException)
        {
            id = null;
        }

        if (id is null || !Widgets.Any(w => w["id"]?.Value<string>() == id))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }
        OpenedWidgets.Enqueue(id);
        await context.Response.WriteAsync("{}");
    }

    #endregion

    #region Services

    private async Task ForwardToService(HttpContext context)
    {
        string topic = context.Request.Path.Value!;
        if (!_topics.TryGetValue(topic, out var service))
        {
            context.Response.StatusCode = StatusCodes.Status404NotFound;
            return;
        }

        string data = await new StreamReader(context.Request.Body).ReadToEndAsync();
        string id = Guid.NewGuid().ToString();
        var pending = new TaskCompletionSource<Dictionary<string, string>>(TaskCreationOptions.RunContinuationsAsynchronously);
        service.Pending[id] = pending;
        Dictionary<string, string> response;
        try
        {
            await service.SendAsync(("request", topic), ("action", context.Request.Method), ("data", data), ("id", id),
                ("version", "1"));
            response = await pending.Task.WaitAsync(ResponseTimeout, context.RequestAborted);
        }
        catch (TimeoutException)
        {
            context.Response.StatusCode = StatusCodes.Status504GatewayTimeout;
            return;
        }
        catch (IOException)
        {
            context.Response.StatusCode = StatusCodes.Status502BadGateway;
            return;
        }
        finally
        {
            service.Pending.TryRemove(id, out _);
        }

        context.Response.StatusCode = int.TryParse(response.GetValueOrDefault("code"), out int code) && code is >= 100 and < 600
            ? code
            : StatusCodes.Status502BadGateway;
        await context.Response.WriteAsync(response.GetValueOrDefault("data") ?? "");
    }

    private void StartServiceHub()
    {
        if (OperatingSystem.IsWindows())
        {
            _ = Task.Run(async () =>
            {
                while (!_stopping.IsCancellationRequested)
                {
                    var pipe = new NamedPipeServerStream(ServiceEndpoint, PipeDirection.InOut,
                        NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    try
                    {
                        await pipe.WaitForConnectionAsync(_stopping.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        await pipe.DisposeAsync();
                        return;
                    }
                    _ = ServeService(pipe);
                }
            });
            return;
        }

        File.Delete(ServiceEndpoint);
        _serviceSocket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP);
        _serviceSocket.Bind(new UnixDomainSocketEndPoint(ServiceEndpoint));
        _serviceSocket.Listen();
        _ = Task.Run(async () =>
        {
            while (!_stopping.IsCancellationRequested)
            {
                Socket socket;
                try
                {
                    socket = await _serviceSocket.AcceptAsync(_stopping.Token);
                }
                catch (Exception e) when (e is OperationCanceledException or ObjectDisposedException or SocketException)
                {
                    return;
                }
                _ = ServeService(new NetworkStream(socket, ownsSocket: true));
            }
        });
    }

    private async Task ServeService(Stream stream)
    {
        var service = new UdiHubServiceConnection(stream);
        using var reader = new StreamReader(stream);
        using var registration = _stopping.Token.Register(stream.Dispose);
        try
        {
            while (await ReadMessage(reader) is { } message)
            {
                if (message.GetValueOrDefault("request") == RegisterRequest)
                {
                    await Register(service, message);
                }
                else if (message.TryGetValue("response", out string? id))
                {
                    if (service.Pending.TryGetValue(id, out var pending))
                    {
                        pending.TrySetResult(message);
                    }
                }
                else if (message.TryGetValue("notify", out string? eventName) && service.Topics.ContainsKey(eventName))
                {
                    Publish(eventName, message.GetValueOrDefault("data") ?? "");
                }
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
        }
        finally
        {
            foreach (string topic in service.Topics.Keys)
            {
                _topics.TryRemove(new KeyValuePair<string, UdiHubServiceConnection>(topic, service));
            }
            foreach (var pending in service.Pending.Values)
            {
                pending.TrySetException(new IOException("The service closed its connection."));
            }
            await stream.DisposeAsync();
        }
    }

    private async Task Register(UdiHubServiceConnection service, Dictionary<string, string> message)
    {
        string id = message.GetValueOrDefault("id") ?? "";
        if (Token is not null && message.GetValueOrDefault("token") != Token)
        {
            await service.SendAsync(("response", id), ("data", "{}"), ("code", "401"), ("version", "1"));
            return;
        }

        var invalidTopics = new JArray();
        var newTopics = new List<string>();
        try
        {
            foreach (var api in JObject.Parse(message.GetValueOrDefault("data") ?? "")["apis"] ?? new JArray())
            {
                string? topic = api["topic"]?.Value<string>();
                // A topic is held by one live service at a time.
                if (string.IsNullOrEmpty(topic) || _topics.GetOrAdd(topic, service) != service)
                {
                    invalidTopics.Add(topic);
                    continue;
                }
                if (service.Topics.TryAdd(topic, 0))
                {
                    newTopics.Add(topic);
                }
            }
        }
        catch (JsonException)
        {
            await service.SendAsync(("response", id), ("data", "{}"), ("code", "400"), ("version", "1"));
            return;
        }

        await service.SendAsync(("response", id), ("data", new JObject { ["invalid_topics"] = invalidTopics }.ToString(Formatting.None)),
            ("code", "200"), ("version", "1"));
        foreach (string topic in newTopics.Where(IsSubscribed))
        {
            await service.SendAsync(("subscribe", topic), ("id", Guid.NewGuid().ToString()));
        }
    }

    /// <summary>
    /// Reads "key: value" lines up to the blank line closing a message; null at the end of the stream.
    /// </summary>
    private static async Task<Dictionary<string, string>?> ReadMessage(StreamReader reader)
    {
        var message = new Dictionary<string, string>();
        string? line;
        while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
            {
                message[line[..colon]] = line[(colon + 1)..].TrimStart(' ');
            }
        }
        return line is null && message.Count == 0 ? null : message;
    }

    #endregion
}
