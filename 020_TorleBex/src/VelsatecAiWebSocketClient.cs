using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using TorleBex.Models;
using TorleBex.Network;

namespace TorleBex
{
    /// <summary>
    /// 本地AI服务的WebSocket客户端：创建后即连接，断开后按 <see cref="WebSocketContext.ReconnectInterval"/> 重连，
    /// 重连后重新发送已有的订阅。
    /// </summary>
    public class VelsatecAiWebSocketClient : IDisposable
    {
        private static readonly string[] Tags = { nameof(VelsatecAiWebSocketClient) };

        private readonly WebSocketContext _context;
        private readonly IVelsatecAiLogger _logger;
        private readonly SemaphoreSlim _connectLock = new(1, 1);
        private readonly SemaphoreSlim _sendLock = new(1, 1);
        private readonly ConcurrentDictionary<long, TaskCompletionSource<VelsatecAiWebSocketMessage>> _pending = new();
        private readonly ConcurrentDictionary<string, string[]> _subscriptions = new();
        private readonly CancellationTokenSource _disposed = new();
        private ClientWebSocket? _webSocket;
        private long _lastId;

        public VelsatecAiWebSocketClient(WebSocketContext context, IVelsatecAiLogger logger)
        {
            _context = context;
            _logger = logger;
            _ = KeepConnectedAsync();
        }

        /// <summary>
        /// 收到已订阅的事件
        /// </summary>
        public event EventHandler<VelsatecAiServiceEventArgs>? EventReceived;

        public event EventHandler<VelsatecAiServiceConnectionStatusChangedEventArgs>? ConnectionStatusChanged;

        public bool IsConnected => _webSocket?.State == WebSocketState.Open;

        /// <summary>
        /// 订阅或取消订阅事件
        /// </summary>
        public async Task<VelsatecAiServiceExecutionResult> SubscribeAsync(string[] path, bool isSubscribe, CancellationToken token)
        {
            if (isSubscribe)
            {
                _subscriptions[string.Join("/", path)] = path;
            }
            else
            {
                _subscriptions.TryRemove(string.Join("/", path), out _);
            }

            var response = await SendAsync(new VelsatecAiWebSocketMessage { Type = VelsatecAiWebSocketMessage.Subscribe, Path = path, IsSubscribe = isSubscribe }, token);
            return new VelsatecAiServiceExecutionResult { Code = response.Code, Message = response.Message };
        }

        /// <summary>
        /// 查询服务的数据
        /// </summary>
        public async Task<VelsatecAiServiceExecutionResult<T>> SendQueryRequestAsync<T>(string[] path, CancellationToken token)
        {
            return ToResult<T>(await SendAsync(new VelsatecAiWebSocketMessage { Type = VelsatecAiWebSocketMessage.Query, Path = path }, token));
        }

        /// <summary>
        /// 调用服务的方法
        /// </summary>
        public async Task<VelsatecAiServiceExecutionResult<T>> SendCallRequestAsync<T>(string service, string method, object @params, CancellationToken token)
        {
            return ToResult<T>(await SendAsync(new VelsatecAiWebSocketMessage
            {
                Type = VelsatecAiWebSocketMessage.Call,
                Path = new[] { service, method },
                Params = JsonSerializer.SerializeToElement(@params, @params.GetType()),
            }, token));
        }

        private VelsatecAiServiceExecutionResult<T> ToResult<T>(VelsatecAiWebSocketMessage response)
        {
            try
            {
                return new VelsatecAiServiceExecutionResult<T>
                {
                    Code = response.Code,
                    Message = response.Message,
                    Data = response.Code == 0 && response.Data is { ValueKind: not JsonValueKind.Null } data ? data.Deserialize<T>() : default,
                };
            }
            catch (JsonException e)
            {
                _logger.Error(Tags, "解析服务应答失败", e);
                return new VelsatecAiServiceExecutionResult<T> { Code = -1, Message = e.Message };
            }
        }

        /// <summary>
        /// 发送请求并等待同一 Id 的应答；未连接、发送失败或超时都以失败的应答返回。
        /// </summary>
        private async Task<VelsatecAiWebSocketMessage> SendAsync(VelsatecAiWebSocketMessage request, CancellationToken token)
        {
            if (!await ConnectAsync(token))
            {
                return new VelsatecAiWebSocketMessage { Type = VelsatecAiWebSocketMessage.Response, Code = -1, Message = $"未连接到AI服务 {_context.Uri}" };
            }

            request.Id = Interlocked.Increment(ref _lastId);
            var response = new TaskCompletionSource<VelsatecAiWebSocketMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[request.Id] = response;
            try
            {
                await SendMessageAsync(request, token);
                return await response.Task.WaitAsync(_context.RequestTimeout, token);
            }
            catch (Exception e) when (e is WebSocketException or TimeoutException or ObjectDisposedException)
            {
                _logger.Error(Tags, $"请求 {string.Join("/", request.Path ?? Array.Empty<string>())} 失败", e);
                return new VelsatecAiWebSocketMessage { Type = VelsatecAiWebSocketMessage.Response, Code = -1, Message = e.Message };
            }
            finally
            {
                _pending.TryRemove(request.Id, out _);
            }
        }

        private async Task SendMessageAsync(VelsatecAiWebSocketMessage message, CancellationToken token)
        {
            var webSocket = _webSocket ?? throw new WebSocketException("未连接到AI服务");
            await _sendLock.WaitAsync(token);
            try
            {
                await webSocket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(message), WebSocketMessageType.Text, true, token);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private async Task KeepConnectedAsync()
        {
            try
            {
                while (!_disposed.IsCancellationRequested)
                {
                    await ConnectAsync(_disposed.Token);
                    await Task.Delay(_context.ReconnectInterval, _disposed.Token);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// 已连接时直接返回；否则尝试连接一次
        /// </summary>
        private async Task<bool> ConnectAsync(CancellationToken token)
        {
            ClientWebSocket webSocket;
            await _connectLock.WaitAsync(token);
            try
            {
                if (IsConnected)
                {
                    return true;
                }

                webSocket = new ClientWebSocket();
                try
                {
                    using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token, _disposed.Token);
                    timeout.CancelAfter(_context.ConnectTimeout);
                    await webSocket.ConnectAsync(_context.Uri, timeout.Token);
                }
                catch (Exception e) when (!token.IsCancellationRequested)
                {
                    webSocket.Dispose();
                    _logger.Error(Tags, $"连接AI服务 {_context.Uri} 失败：{e.Message}");
                    return false;
                }

                _webSocket?.Dispose();
                _webSocket = webSocket;
            }
            finally
            {
                _connectLock.Release();
            }

            _logger.Info(Tags, $"已连接AI服务 {_context.Uri}");
            _ = ReceiveAsync(webSocket);
            ConnectionStatusChanged?.Invoke(this, new VelsatecAiServiceConnectionStatusChangedEventArgs(true));
            foreach (var path in _subscriptions.Values)
            {
                _ = SendMessageAsync(new VelsatecAiWebSocketMessage { Type = VelsatecAiWebSocketMessage.Subscribe, Path = path, IsSubscribe = true }, CancellationToken.None);
            }

            return true;
        }

        private async Task ReceiveAsync(ClientWebSocket webSocket)
        {
            var buffer = new byte[8192];
            using var message = new MemoryStream();
            try
            {
                while (webSocket.State == WebSocketState.Open)
                {
                    var result = await webSocket.ReceiveAsync(buffer, _disposed.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }

                    OnMessageReceived(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                    message.SetLength(0);
                }
            }
            catch (Exception e) when (e is WebSocketException or OperationCanceledException or ObjectDisposedException)
            {
            }

            webSocket.Abort();
            foreach (var response in _pending.Values)
            {
                response.TrySetException(new WebSocketException("与AI服务的连接已断开"));
            }

            if (!_disposed.IsCancellationRequested)
            {
                _logger.Info(Tags, $"与AI服务 {_context.Uri} 的连接已断开");
                ConnectionStatusChanged?.Invoke(this, new VelsatecAiServiceConnectionStatusChangedEventArgs(false));
            }
        }

        private void OnMessageReceived(string json)
        {
            try
            {
                var message = JsonSerializer.Deserialize<VelsatecAiWebSocketMessage>(json);
                if (message?.Type == VelsatecAiWebSocketMessage.Event)
                {
                    EventReceived?.Invoke(this, new VelsatecAiServiceEventArgs
                    {
                        Event = message.Path?.FirstOrDefault(),
                        SubEvent = message.Path?.ElementAtOrDefault(1),
                        JsonData = message.Data?.GetRawText(),
                    });
                }
                else if (message != null && _pending.TryGetValue(message.Id, out var response))
                {
                    response.TrySetResult(message);
                }
            }
            catch (Exception e)
            {
                _logger.Error(Tags, $"处理服务消息失败：{json}", e);
            }
        }

        public void Dispose()
        {
            _disposed.Cancel();
            _webSocket?.Abort();
            _webSocket?.Dispose();
        }
    }
}
