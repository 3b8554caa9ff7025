/*
 * Sends HTTP requests to a local service over a named pipe on Windows or a Unix domain socket on
 * Linux instead of TCP, and keeps a server-sent events stream open to receive event messages. One
 * lazily built HttpClient, carrying the bearer token, serves both the request helpers and the
 * event stream. StartSSE opens the stream under a per-instance id, sends every remembered
 * subscription, then raises a message event per item until the stream ends. Subscribe and
 * unsubscribe calls keep a local set of event names; while connected they first ask the server and
 * change the set only on success, otherwise they change only the set, which is sent on the next
 * connect.
 */
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Net.Http.Headers;
using System.Net.ServerSentEvents;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sytazo.Udi.Client;

public class UdiClient
{
    /// <summary>
    /// Sent as the Bearer value in the Authorization header of every request, including the event
    /// stream.
    /// </summary>
    private readonly string _token;
    private readonly ILogger? _logger;
    /// <summary>
    /// Building the client is deferred to first use, so an unsupported platform throws
    /// PlatformNotSupportedException on the first HttpClient access rather than in the constructor.
    /// </summary>
    private readonly Lazy<HttpClient> _httpClient;
    /// <summary>
    /// 0 or 1, switched with Interlocked in StartSSE so two overlapping starts cannot both open a
    /// stream.
    /// </summary>
    private int _isSSEConnecting;
    /// <summary>
    /// Fixed for the life of the instance, so every reconnect and every add or remove request names
    /// the same stream.
    /// </summary>
    private readonly string _sseUUid = Guid.NewGuid().ToString();

    /// <summary>
    /// Used as a set of event names; the byte value is always 0. It holds wanted events even while
    /// no stream is open.
    /// </summary>
    private ConcurrentDictionary<string, byte> _subscribedEvents = new ConcurrentDictionary<string, byte>();

    public UdiClient(string token, ILogger? logger)
    {
        _token = token;
        _logger = logger;
        _httpClient = new Lazy<HttpClient>(CreateUdiHttpClient);
    }

    /// <summary>
    /// 初始化 Http 连接
    /// </summary>
    /// <returns></returns>
    private HttpClient CreateUdiHttpClient()
    {
        SocketsHttpHandler udiHandler;

        // ConnectCallback replaces the TCP connect, and its endpoint argument is discarded, so the
        // localhost base address only completes request URIs.
        if (OperatingSystem.IsWindows())
        {
            udiHandler = new SocketsHttpHandler
            {
                ConnectCallback = async (_, token) =>
                {
                    // "." is the local machine; the Identification level lets the server identify
                    // the caller but not act as it.
                    NamedPipeClientStream stream = new NamedPipeClientStream(
                        ".",
                        UdiConstants.UdiClientWindowsPipeName,
                        PipeDirection.InOut,
                        PipeOptions.Asynchronous,
                        System.Security.Principal.TokenImpersonationLevel.Identification);

                    await stream.ConnectAsync(token);
                    return stream;
                }
            };
        }
        else if (OperatingSystem.IsLinux())
        {
            udiHandler = new SocketsHttpHandler
            {
                ConnectCallback = async (_, token) =>
                {
                    // ProtocolType.IP is 0, the default protocol for a Unix stream socket.
                    var socket = new Socket(AddressFamily.Unix, SocketType.Stream,
                        ProtocolType.IP);
                    var endPoint = new UnixDomainSocketEndPoint(UdiConstants.UdiClientLinuxSocketPath);
                    await socket.ConnectAsync(endPoint, token);
                    // ownsSocket is true, so disposing the stream when the handler drops the
                    // connection also closes the socket.
                    return new NetworkStream(socket, true);
                }
            };
        }
        else
        {
            throw new PlatformNotSupportedException();
        }

        return new HttpClient(udiHandler)
        {
            Timeout = TimeSpan.FromSeconds(10),
            DefaultRequestHeaders =
            {
                Authorization = new AuthenticationHeaderValue("Bearer", _token),
            },
            BaseAddress = new Uri($"http://localhost"),
        };
    }

    public HttpClient HttpClient => _httpClient.Value;

    /// <summary>
    /// Http Get 请求
    /// </summary>
    public async Task<HttpResponseMessage?> GetAsync(string url, CancellationToken cancellationToken = default)
    {
        // Any exception, including timeout and cancellation, is logged and becomes null, while an
        // error status is returned as a response; callers must check both.
        try
        {
            _logger?.Info("Get Url: " + url + ".");
            return await HttpClient.GetAsync(url, cancellationToken);
        }
        catch (Exception e)
        {
            _logger?.Error("Get error. Url: " + url, e);
            return null;
        }
    }

    /// <summary>
    /// Http GetString 请求
    /// </summary>
    public async Task<string?> GetStringAsync(string url, CancellationToken cancellationToken = default)
    {
        try
        {
            // GetStringAsync throws on a non-success status, so unlike GetAsync an error status
            // also yields null here.
            string response = await HttpClient.GetStringAsync(url, cancellationToken);
            _logger?.Info("Get Url: " + url + ". Result: " + response);
            return response;
        }
        catch (Exception e)
        {
            _logger?.Error("GetString error. Url: " + url, e);
            return null;
        }
    }

    /// <summary>
    /// Http Post 请求
    /// </summary>
    public async Task<HttpResponseMessage?> PostAsync(string url, string content,
        CancellationToken cancellationToken = default)
    {
        try
        {
            _logger?.Info($"Post Url: {url}. Body: {content}.");
            // StringContent defaults to text/plain in UTF-8, including for the JSON bodies the
            // subscribe methods send.
            return await HttpClient.PostAsync(url, new StringContent(content), cancellationToken);
        }
        catch (Exception e)
        {
            _logger?.Error("Post error. Url: " + url, e);
            return null;
        }
    }

    /// <summary>
    /// Http PostString 请求
    /// </summary>
    public async Task<string?> PostStringAsync(string url, string content,
        CancellationToken cancellationToken = default)
    {
        try
        {
            HttpResponseMessage response = await HttpClient.PostAsync(url, new StringContent(content), cancellationToken);
            // Turns an error status into an exception, so it is logged and null is returned.
            response.EnsureSuccessStatusCode();
            string responseString = await response.Content.ReadAsStringAsync(cancellationToken);
            _logger?.Info($"Post Url: {url}. Body: {content}. Result: {responseString}");
            return responseString;
        }
        catch (Exception e)
        {
            _logger?.Error("PostString error. Url: " + url, e);
            return null;
        }
    }

    /// <summary>
    /// 是否建立SSE连接
    /// </summary>
    public bool IsSSEConnect { get; private set; }

    /// <summary>
    /// 建立SSE连接事件
    /// </summary>
    public event EventHandler? SSEConnected;

    /// <summary>
    /// SSE连接断开事件
    /// </summary>
    public event EventHandler? SSEDisconnected;

    /// <summary>
    /// 收到SSE消息事件
    /// </summary>
    public event EventHandler<SseItem<string>>? SSEMessageReceived;

    /// <summary>
    /// 开启 SSE 监听
    /// </summary>
    public void StartSSE()
    {
        // Returns at once; the outcome shows only through SSEConnected, SSEDisconnected and the
        // log. Calling it again after a disconnect opens a new stream.
        Task.Run(async () =>
        {
            // An open stream skips the start; CompareExchange writes 1 only when the flag is 0, so
            // of concurrent callers only one goes on.
            if (IsSSEConnect || Interlocked.CompareExchange(ref _isSSEConnecting, 1, 0) != 0)
            {
                return;
            }

            Stream stream;
            try
            {
                stream = await HttpClient.GetStreamAsync("/v1/udi/events/subscribe/" + _sseUUid);
                // Set before the finally clears the flag, so a racing StartSSE sees an open stream
                // rather than a free flag.
                IsSSEConnect = true;
                SSEConnected?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                _logger?.Error("StartSSE error.", e);
                return;
            }
            finally
            {
                // Runs on success and failure alike, so a failed start can be retried.
                _isSSEConnecting = 0;
            }

            // If there are subscribed events, submitted them together.
            if (!_subscribedEvents.IsEmpty)
            {
                // IsSSEConnect is already true, so SubscribeEvents sends the whole snapshot to the
                // server in one request; its result is not checked and the stream is read either
                // way.
                await SubscribeEvents(_subscribedEvents.Keys.ToList());
            }
            
            try
            {
                var sseParser = SseParser.Create(stream);
                // Ends when the server closes the stream; handlers run on this background task,
                // and reading waits while each one runs.
                await foreach (var item in sseParser.EnumerateAsync())
                {
                    SSEMessageReceived?.Invoke(this, item);
                }
            }
            catch (Exception e)
            {
                _logger?.Error("Read SSE stream error.", e);
            }

            // Reached after a normal end or a read error alike.
            IsSSEConnect = false;
            SSEDisconnected?.Invoke(this, EventArgs.Empty);
        });
    }

    /// <summary>
    /// 订阅某个事件
    /// </summary>
    public async Task<bool> SubscribeEvent(string eventName)
    {
        // A name already in the set returns true without a request, even if it was added while
        // disconnected.
        if (_subscribedEvents.ContainsKey(eventName))
        {
            _logger?.Info("Event is already subscribed when SubscribeEvent. Event name: " + eventName + ".");
            return true;
        }

        _logger?.Info("SubscribeEvent. Event name: " + eventName + ".");

        // While disconnected the name is only stored and goes to the server on the next StartSSE.
        if (IsSSEConnect)
        {
            string url = UdiConstants.AddSingleEventUrl;
            JObject param = new JObject
            {
                { "uuid", _sseUUid },
                { "event", eventName }
            };

            HttpResponseMessage? response = await PostAsync(url, param.ToString(Formatting.None));
            bool result = await CheckSubscribeSuccess(response);
            // On failure the set is left unchanged, so the same call can be retried.
            if (!result) return result;
        }

        _subscribedEvents.TryAdd(eventName, 0);
        return true;
    }

    /// <summary>
    /// 订阅多个事件
    /// </summary>
    public async Task<bool> SubscribeEvents(IList<string> eventNames)
    {
        // Unlike SubscribeEvent, names already in the set are sent again; TryAdd then ignores the
        // duplicates.
        _logger?.Info("SubscribeEvents. Event name: " + string.Join(',', eventNames) + ".");
        if (IsSSEConnect)
        {
            bool result = await SubscribeEventsToServer(eventNames);
            if (!result)
                return result;
        }

        foreach (string eventName in eventNames)
        {
            _subscribedEvents.TryAdd(eventName, 0);
        }

        return true;
    }

    private async Task<bool> SubscribeEventsToServer(IList<string> eventNames)
    {
        string url = UdiConstants.AddMultiEventsUrl;
        JObject param = new JObject
        {
            { "uuid", _sseUUid },
            { "events", JArray.FromObject(eventNames) }
        };

        HttpResponseMessage? response = await PostAsync(url, param.ToString(Formatting.None));
        return await CheckSubscribeSuccess(response);
    }

    /// <summary>
    /// 取消订阅某个事件
    /// </summary>
    public async Task<bool> UnsubscribeEvent(string eventName)
    {
        // An unknown name returns true without contacting the server.
        if (!_subscribedEvents.ContainsKey(eventName))
        {
            _logger?.Info("Event is not subscribed when UnsubscribeEvent. Event name: " + eventName + ".");
            return true;
        }

        _logger?.Info("UnsubscribeEvent. Event name: " + eventName + ".");

        if (IsSSEConnect)
        {
            bool result = await UnsubscribeEventsToServer(new List<string>(1) { eventName });
            if (!result)
                return result;
        }

        // Removed only after the server confirms, or at once when no stream is open.
        _subscribedEvents.TryRemove(eventName, out _);
        return true;
    }

    /// <summary>
    /// 取消订阅
    /// </summary>
    public async Task<bool> UnsubscribeEvents(IList<string> eventNames)
    {
        // Names not in the set are still sent; TryRemove ignores them.
        _logger?.Info("UnsubscribeEvents. Event name: " + string.Join(',', eventNames) + ".");

        if (IsSSEConnect)
        {
            bool result = await UnsubscribeEventsToServer(eventNames);
            if (!result)
                return result;
        }

        foreach (string eventName in eventNames)
        {
            _subscribedEvents.TryRemove(eventName, out _);
        }

        return true;
    }

    private async Task<bool> UnsubscribeEventsToServer(IList<string> eventNames)
    {
        string url = UdiConstants.RemoveEventUrl;
        JObject param = new JObject
        {
            { "uuid", _sseUUid },
            { "events", JArray.FromObject(eventNames) }
        };

        HttpResponseMessage? response = await PostAsync(url, param.ToString(Formatting.None));
        return await CheckSubscribeSuccess(response);
    }

    /// <summary>
    /// Only 200 OK counts: 204 No Content, for example, returns false, as does null from a request
    /// that threw. The body is read only to log it.
    /// </summary>
    private async Task<bool> CheckSubscribeSuccess(HttpResponseMessage? response)
    {
        if (response == null)
            return false;
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return true;

        try
        {
            var responseString = await response.Content.ReadAsStringAsync();
            _logger?.Error($"CheckSubscribe result error. StatusCode: {response.StatusCode}. Response string: {responseString}.");
        }
        catch (Exception e)
        {
            _logger?.Error($"CheckSubscribe result error. StatusCode: {response.StatusCode}.", e);
        }

        return false;
    }
}
