// Replacement for the local AI WebSocket service: keeps the discovered CCS agents, answers the CCS agent
// query, pushes CCSAgentChanged to subscribers, and records service activations on the current agent.
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using TorleBex.Models;
using TorleBex.Network;

namespace Hosts.LocalAi;

public sealed class LocalAiServer : IDisposable
{
    private const string CCSAgentChanged = "Dnssd/CCSAgentChanged";
    private readonly HttpListener _listener = new();
    private readonly List<CCSAgentInfo> _agents = new();
    private readonly ConcurrentDictionary<string, HashSet<string>> _activations = new();
    private readonly ConcurrentDictionary<Connection, byte> _connections = new();

    public LocalAiServer(int port)
    {
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = AcceptAsync();
    }

    /// <summary>
    /// The current agent is the first one found that is still there.
    /// </summary>
    private CCSAgentInfo? CurrentAgent
    {
        get
        {
            lock (_agents)
            {
                return _agents.FirstOrDefault();
            }
        }
    }

    public Task AddCCSAgentAsync(CCSAgentInfo agent)
    {
        lock (_agents)
        {
            _agents.Add(agent);
        }

        return PublishAsync(CCSAgentChanged, new CCSServiceChangedInfo { CCSAgent = CurrentAgent });
    }

    public Task RemoveCCSAgentAsync(string id)
    {
        lock (_agents)
        {
            _agents.RemoveAll(a => a.Id == id);
        }

        return PublishAsync(CCSAgentChanged, new CCSServiceChangedInfo { CCSAgent = CurrentAgent });
    }

    private async Task PublishAsync(string subscription, object data)
    {
        var path = subscription.Split('/');
        foreach (var connection in _connections.Keys.Where(c => c.Subscriptions.ContainsKey(subscription)))
        {
            await connection.SendAsync(new VelsatecAiWebSocketMessage
            {
                Type = VelsatecAiWebSocketMessage.Event, Path = path, Data = JsonSerializer.SerializeToElement(data),
            });
        }
    }

    private async Task AcceptAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException)
            {
                return;
            }

            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                continue;
            }

            try
            {
                _ = ServeAsync((await context.AcceptWebSocketAsync(null)).WebSocket);
            }
            catch (WebSocketException)
            {
            }
        }
    }

    private async Task ServeAsync(WebSocket webSocket)
    {
        var connection = new Connection(webSocket);
        _connections[connection] = 0;
        var buffer = new byte[8192];
        using var message = new MemoryStream();
        try
        {
            while (webSocket.State == WebSocketState.Open)
            {
                var result = await webSocket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }

                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    var request = JsonSerializer.Deserialize<VelsatecAiWebSocketMessage>(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length))!;
                    message.SetLength(0);
                    var response = Handle(connection, request);
                    response.Type = VelsatecAiWebSocketMessage.Response;
                    response.Id = request.Id;
                    await connection.SendAsync(response);
                }
            }
        }
        catch (Exception e) when (e is WebSocketException or ObjectDisposedException)
        {
        }
        finally
        {
            _connections.TryRemove(connection, out _);
            webSocket.Dispose();
        }
    }

    private VelsatecAiWebSocketMessage Handle(Connection connection, VelsatecAiWebSocketMessage request)
    {
        var path = string.Join("/", request.Path ?? Array.Empty<string>());
        Console.WriteLine($"[{request.Type}] {path} {request.Params}");
        switch (request.Type, path)
        {
            case (VelsatecAiWebSocketMessage.Subscribe, _):
                if (request.IsSubscribe)
                {
                    connection.Subscriptions[path] = 0;
                }
                else
                {
                    connection.Subscriptions.TryRemove(path, out _);
                }

                return new VelsatecAiWebSocketMessage();
            case (VelsatecAiWebSocketMessage.Query, "Dnssd/CCSAgent"):
                return CurrentAgent is { } agent ? Ok(agent) : Fail("未发现CCS Agent");
            case (VelsatecAiWebSocketMessage.Call, "Activation/ActivateService"):
            {
                var service = request.Params?.Deserialize<ActivateServiceRequestParams>();
                if (CurrentAgent is not { } current || service is null)
                {
                    return Fail("未发现CCS Agent");
                }

                lock (_activations)
                {
                    _activations.GetOrAdd($"{service.AppId}/{service.ServiceId}", _ => new HashSet<string>()).Add(current.Id!);
                }

                return Ok(new ActivateServiceResult { IsActivated = true, CCSId = current.Id });
            }
            case (VelsatecAiWebSocketMessage.Call, "Activation/GetServiceActivationStatus"):
            {
                var node = GetActivatedNodes(request).FirstOrDefault();
                return Ok(new ServiceActivationStatus { IsActivated = node != null, CCSId = node?.CCSId });
            }
            case (VelsatecAiWebSocketMessage.Call, "Activation/GetAllEffectiveCCSNodes"):
                return Ok(GetActivatedNodes(request));
            default:
                return new VelsatecAiWebSocketMessage { Code = 404, Message = $"不支持的请求 {request.Type} {path}" };
        }
    }

    /// <summary>
    /// The agents still present on which the requested service was activated.
    /// </summary>
    private List<ActivationCCSInfo> GetActivatedNodes(VelsatecAiWebSocketMessage request)
    {
        var service = request.Params?.Deserialize<GetServiceActivationStatusRequestParams>();
        lock (_activations)
        {
            if (service is null || !_activations.TryGetValue($"{service.AppId}/{service.ServiceId}", out var ids))
            {
                return new List<ActivationCCSInfo>();
            }

            lock (_agents)
            {
                return _agents.Where(a => ids.Contains(a.Id!))
                    .Select(a => new ActivationCCSInfo { CCSId = a.Id, Address = a.Address, Port = a.Port }).ToList();
            }
        }
    }

    private static VelsatecAiWebSocketMessage Ok(object data) => new() { Data = JsonSerializer.SerializeToElement(data) };

    private static VelsatecAiWebSocketMessage Fail(string message) => new() { Code = 1, Message = message };

    public void Dispose()
    {
        _listener.Close();
        foreach (var connection in _connections.Keys)
        {
            connection.WebSocket.Abort();
        }
    }

    private sealed class Connection(WebSocket webSocket)
    {
        private readonly SemaphoreSlim _sendLock = new(1, 1);

        public WebSocket WebSocket { get; } = webSocket;

        public ConcurrentDictionary<string, byte> Subscriptions { get; } = new();

        public async Task SendAsync(VelsatecAiWebSocketMessage message)
        {
            await _sendLock.WaitAsync();
            try
            {
                await WebSocket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally
            {
                _sendLock.Release();
            }
        }
    }
}
