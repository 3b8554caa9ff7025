/*
 * Accepts TCP connections and wraps each one in a TcpCommunicationClient. It re-raises each
 * client's packet, sent and exception events as its own, passing the client's event arguments
 * through unchanged. When a client raises Stopped, the server unsubscribes from it and drops it
 * from the list. Stop only closes the listener, so clients that are already connected keep
 * running.
 */
using System.Net.Sockets;

namespace Sytazo.IxvaVex.Communication.SocketServer;

/// <summary>
/// TCP连接器，监听来自客户端的连接请求。
/// </summary>
public class TcpCommunicationServer
{
    private readonly TcpListener _listener;
    /// <summary>
    /// Adds and removals happen under a lock on this list. They come from the accept loop and from
    /// each client's receive loop.
    /// </summary>
    private readonly List<TcpCommunicationClient> _clients = new();
    /// <summary>
    /// 1 while accepting and 0 otherwise. It is changed with CompareExchange, so Start and Stop
    /// each act once per cycle.
    /// </summary>
    private int _isRunning;

    /// <summary>
    /// 监听地址。
    /// </summary>
    public System.Net.IPEndPoint LocalEndPoint { get; }

    /// <summary>
    /// 收到消息时触发。
    /// </summary>
    public event EventHandler<ClientPacketReceivedEventArgs>? PacketReceived;

    /// <summary>
    /// 发送消息时触发。
    /// </summary>
    public event EventHandler<ClientPacketSentEventArgs>? PacketSent;

    /// <summary>
    /// 发送或接收消息时发生错误则触发。
    /// </summary>
    public event EventHandler<ClientExceptionEventArgs>? ClientException;

    /// <summary>
    /// 监听连接时发生错误则触发。
    /// </summary>
    public event EventHandler<ServerExceptionEventArgs>? ServerException;

    /// <summary>
    /// 监听到连接请求时触发。
    /// </summary>
    public event EventHandler<ClientEventArgs>? ClientConnected;

    /// <summary>
    /// 关闭连接时执行。
    /// </summary>
    public event EventHandler<ClientEventArgs>? ClientDisconnected;

    /// <summary>
    /// 判断是否正在监听连接。
    /// </summary>
    public bool IsRunning => _isRunning != 0;

    /// <summary>
    /// 在任意IPv4地址上监听指定的端口。
    /// </summary>
    /// <param name="port">监听的端口。</param>
    public TcpCommunicationServer(int port)
        : this(System.Net.IPAddress.Any, port)
    {
    }

    /// <summary>
    /// 在指定的IP地址和端口上监听。
    /// </summary>
    /// <param name="address">监听的IP地址。</param>
    /// <param name="port">监听的端口。</param>
    public TcpCommunicationServer(System.Net.IPAddress address, int port)
    {
        _listener = new TcpListener(address, port);
        LocalEndPoint = (System.Net.IPEndPoint) _listener.LocalEndpoint;
    }

    /// <summary>
    /// 开始监听。
    /// </summary>
    public void Start()
    {
        // Only the call that flips the flag from 0 to 1 starts the listener and the accept loop.
        if (Interlocked.CompareExchange(ref _isRunning, 1, 0) == 0)
        {
            _listener.Start();
            Task.Run(async () =>
            {
                // The loop ends when Stop clears the flag or when an unexpected error breaks out
                // of it.
                while (_isRunning == 1)
                {
                    try
                    {
                        var client = new TcpCommunicationClient(await _listener.AcceptTcpClientAsync());
                        AddClient(client);
                    }
                    catch (ObjectDisposedException) when (_isRunning == 0)
                    {
                    }
                    catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Any other error stops listening before ServerException is raised, so
                        // handlers see IsRunning as false.
                        Stop();
                        ServerException?.Invoke(this, new ServerExceptionEventArgs(ex));
                        break;
                    }
                }
            });
        }
    }

    /// <summary>
    /// 停止监听。
    /// </summary>
    public void Stop()
    {
        if (Interlocked.CompareExchange(ref _isRunning, 0, 1) == 1)
        {
            _listener.Stop();
        }
    }

    private void AddClient(TcpCommunicationClient client)
    {
        lock (_clients)
        {
            // Handlers are attached before Start, so no frame received by the new client is
            // missed.
            client.PacketReceived += OnClientPacketReceived;
            client.PacketSent += OnClientPacketSent;
            client.ClientException += OnClientException;
            client.Stopped += OnClientStopped;
            client.Start();

            _clients.Add(client);
            // ClientConnected runs inside the lock, so a handler that blocks holds up both adding
            // and removing clients.
            ClientConnected?.Invoke(this, new ClientEventArgs(client));
        }
    }

    private void RemoveClient(TcpCommunicationClient client)
    {
        lock (_clients)
        {
            _clients.Remove(client);
            client.PacketReceived -= OnClientPacketReceived;
            client.PacketSent -= OnClientPacketSent;
            client.ClientException -= OnClientException;
            client.Stopped -= OnClientStopped;

            // Raised after the client's handlers are detached, so it receives no more events from
            // this server.
            ClientDisconnected?.Invoke(this, new ClientEventArgs(client));
        }
    }

    private void OnClientPacketReceived(object? sender, ClientPacketReceivedEventArgs e)
    {
        PacketReceived?.Invoke(this, e);
    }

    private void OnClientPacketSent(object? sender, ClientPacketSentEventArgs e)
    {
        PacketSent?.Invoke(this, e);
    }

    private void OnClientException(object? sender, ClientExceptionEventArgs e)
    {
        ClientException?.Invoke(this, e);
    }

    private void OnClientStopped(object? sender, EventArgs e)
    {
        // The sender is always a client, because this handler is only attached to client Stopped
        // events in AddClient.
        RemoveClient((TcpCommunicationClient) sender!);
    }
}

/// <summary>
/// 监听时发生的异常事件的参数。
/// </summary>
public class ServerExceptionEventArgs : EventArgs
{
    /// <summary>
    /// 发生的异常信息。
    /// </summary>
    public Exception Exception { get; }

    /// <summary>
    /// 创建<see cref="ServerExceptionEventArgs"/>的新实例。
    /// </summary>
    /// <param name="exception">捕获的异常信息。</param>
    public ServerExceptionEventArgs(Exception exception)
    {
        Exception = exception;
    }
}
