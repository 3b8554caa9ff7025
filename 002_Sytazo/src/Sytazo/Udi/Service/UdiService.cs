/*
 * Keeps one connection to the local hub, a named pipe on Windows or a Unix domain socket on Linux,
 * and exchanges messages made of "key: value" lines closed by an empty line. Register connects,
 * sends the registration and checks the reply, then starts a background loop that reads every
 * later message and raises events for requests, subscribes and unsubscribes. A repeated Register
 * on a live connection gets its reply through a completion source that the loop fills. When the
 * loop sees the connection closed it clears IsConnect, raises Disconnected and disposes the
 * stream, so the next Register reconnects.
 */
using System.IO.Pipes;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Sytazo.Udi.Service;

public class UdiService
{
    private readonly string _token;
    private readonly ILogger _logger;
    private Stream? _stream;
    private StreamReader? _reader;
    /// <summary>
    /// Stops a second read loop from starting; it stays true across re-registrations and turns
    /// false only when the loop finds the connection closed.
    /// </summary>
    private bool _isReadingMessage;
    /// <summary>
    /// Set while a re-registration waits; the read loop, which owns the reader by then, hands it
    /// the next response.
    /// </summary>
    private TaskCompletionSource<UdiServiceMessage?>? _reregisterResponse;

    public UdiService(string token, ILogger logger)
    {
        _token = token;
        _logger = logger;
    }

    /// <summary>
    /// Every message line already ends in '\n', so this extra byte adds the empty line that
    /// ReadMessage takes as the end of a message.
    /// </summary>
    private static byte[] EndLine = new byte[] { (byte)'\n' };
    public bool IsConnect { get; set; }

    public event EventHandler<EventArgs> Connected;
    public event EventHandler<EventArgs> Disconnected;

    public event EventHandler<UdiServiceRequest> ServiceRequested;
    public event EventHandler<UdiServiceSubscribe> ServiceSubscribed;
    public event EventHandler<UdiServiceUnsubscribe> ServiceUnsubscribed;

    /// <summary>
    /// Succeeds only when the reply's Response equals the request Id, Code is 200 and Data parses
    /// to a JSON object whose "invalid_topics" array exists and is empty; {"invalid_topics":[]}
    /// connects, while {"invalid_topics":["a"]} or a missing key throws.
    /// </summary>
    public async Task Register(UdiRegisterApiInfo udiRegisterApiInfo)
    {
        var isReregistration = false;

        // An existing stream means the connection is already in use, so this call is a
        // re-registration and reuses it.
        if (_stream is null)
        {
            _stream = await CreateUdiStream();
        }
        else
        {
            isReregistration = true;
        }

        try
        {
            var request = new UdiRegisterRequest(_token);
            // Continuations run asynchronously so that completing this source from the read loop
            // does not run the rest of Register inline on the loop's thread.
            var reregisterResponse = isReregistration
                ? new TaskCompletionSource<UdiServiceMessage?>(TaskCreationOptions.RunContinuationsAsynchronously)
                : null;
            _reregisterResponse = reregisterResponse;
            request.Data = udiRegisterApiInfo.ToJObject().ToString(Newtonsoft.Json.Formatting.None);

            await SendMessage(request);

            // On a first registration the reader is made only now; a re-registration keeps the
            // loop's reader. leaveOpen leaves the stream as the owner of the connection.
            _reader ??= new StreamReader(_stream, leaveOpen: true);

            // On a first registration, any other message type arriving first, or a parse failure,
            // makes this null and registration fails.
            var response = await (reregisterResponse?.Task ?? ReadMessage()) as UdiServiceResponse;

            if (response is not null)
            {
                if (response.Response == request.Id && response.Code == 200)
                {
                    if (response.Data is not null)
                    {
                        var invalidTopics = JObject.Parse(response.Data)?["invalid_topics"] as JArray;

                        if (invalidTopics is not null && invalidTopics.Count == 0)
                        {
                            IsConnect = true;

                            // Connected fires once per connection; a re-registration only
                            // refreshes IsConnect.
                            if (!isReregistration)
                            {
                                Connected?.Invoke(this, EventArgs.Empty);
                            }

                            StartReadMessage();

                            return;
                        }
                    }
                }

                throw new Exception($"Register failed. Response: {response.ToMessageString()}");
            }
            else
            {
                throw new Exception($"Register failed. No response.");
            }
        }
        catch
        {
            // Any failure, a rejected reply included, drops the connection so the next Register
            // opens a new one.
            DisposeStream();
            throw;
        }
    }

    public async Task Response(UdiServiceResponse response)
    {
        await SendMessage(response);
    }

    public async Task Notify(UdiServiceNotify notify)
    {
        await SendMessage(notify);
    }

    private void StartReadMessage()
    {
        if (_isReadingMessage)
        {
            return;
        }

        _isReadingMessage = true;

        _ = Task.Run(async () =>
         {
             while (_isReadingMessage)
             {
                 try
                 {
                     var message = await ReadMessage();

                     // Null means an empty or unparsable message, or the end of the stream;
                     // reading goes on unless the connection proves closed.
                     if (message is null)
                     {
                         if (_stream is NamedPipeClientStream pipeClient)
                         {
                             if (!pipeClient.IsConnected)
                             {
                                 _isReadingMessage = false;
                                 continue;
                             }
                         }
                         else if (_stream is NetworkStream networkStream)
                         {
                             // Connected stays true after the hub closes; a readable socket with no bytes is the end of stream.
                             if (!networkStream.Socket.Connected || networkStream.Socket.Poll(0, SelectMode.SelectRead) && networkStream.Socket.Available == 0)
                             {
                                 _isReadingMessage = false;
                                 continue;
                             }
                         }
                     }
                     else if (message is UdiServiceRequest request)
                     {
                         ServiceRequested?.Invoke(this, request);
                     }
                     else if (message is UdiServiceSubscribe subscribe)
                     {
                         ServiceSubscribed?.Invoke(this, subscribe);
                     }
                     else if (message is UdiServiceUnsubscribe unsubscribe)
                     {
                         ServiceUnsubscribed?.Invoke(this, unsubscribe);
                     }
                     else if (message is UdiServiceResponse)
                     {
                         // Exchange takes and clears the pending source in one step, so only one
                         // reply completes it; a reply with no re-registration waiting is dropped.
                         Interlocked.Exchange(ref _reregisterResponse, null)?.TrySetResult(message);
                     }
                 }
                 catch (Exception e)
                 {
                     // A throw from a read or from an event handler is logged and the loop keeps
                     // reading.
                     _logger?.Error("Read message error", e);
                 }
             }

             // A re-registration still waiting receives null, which makes Register throw "No
             // response" instead of waiting forever.
             IsConnect = false;
             Interlocked.Exchange(ref _reregisterResponse, null)?.TrySetResult(null);

             Disconnected?.Invoke(this, EventArgs.Empty);

             DisposeStream();
         });
    }

    private async Task SendMessage(UdiServiceMessage message)
    {
        if (_stream is not null)
        {
            var str = message.ToMessageString();

            // The token is masked only in the logged copy; the bytes sent keep it.
            var logStr = message is UdiRegisterRequest registerRequest && !string.IsNullOrEmpty(registerRequest.Token)
                ? str.Replace(registerRequest.Token, "***")
                : str;

            _logger?.Info($"SendMessage: {logStr}");

            await _stream.WriteAsync(Encoding.UTF8.GetBytes(str));
            await _stream.WriteAsync(EndLine);
            await _stream.FlushAsync();
        }
        else
        {
            _logger?.Warn("_stream is null when SendMessage");
        }
    }

    /// <summary>
    /// Gathers lines until an empty line or end of stream; "response: x", "code: 200", "" yields
    /// two lines, and end of stream with nothing read yields an empty array that Parse turns into
    /// null.
    /// </summary>
    private async Task<UdiServiceMessage?> ReadMessage()
    {
        if (_reader is null)
        {
            _logger?.Warn("_reader is null when ReadMessage");
            return null;
        }

        var list = new List<string>();

        var line = await _reader.ReadLineAsync();

        while (!String.IsNullOrEmpty(line))
        {
            list.Add(line);

            line = await _reader.ReadLineAsync();
        }

        _logger?.Info($"ReadMessage: {String.Join(Environment.NewLine, list)}");

        return UdiServiceMessage.Parse(list.ToArray(), _logger);
    }

    private void DisposeStream()
    {
        _stream?.Dispose();
        _stream = null;
        _reader = null;
    }

    private async Task<Stream> CreateUdiStream()
    {
        if (OperatingSystem.IsWindows())
        {
            // "." names the local machine; ConnectAsync with no arguments waits with no timeout
            // until the pipe server is available.
            var stream = new NamedPipeClientStream(serverName: ".",
                    pipeName: UdiConstants.UdiServiceWindowsPipeName,
                    direction: PipeDirection.InOut,
                    options: PipeOptions.WriteThrough | PipeOptions.Asynchronous);

            await stream.ConnectAsync().ConfigureAwait(false);

            return stream;
        }
        else if (OperatingSystem.IsLinux())
        {
            var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP);
            var endPoint = new UnixDomainSocketEndPoint(UdiConstants.UdiServiceLinuxSocketPath);

            await socket.ConnectAsync(endPoint).ConfigureAwait(false);

            return new NetworkStream(socket, ownsSocket: true);
        }

        throw new PlatformNotSupportedException();
    }
}
