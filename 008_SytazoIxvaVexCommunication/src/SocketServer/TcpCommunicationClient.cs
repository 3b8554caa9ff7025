/*
 * Exchanges framed UTF-8 text over one TCP connection. Each frame is a 4-byte marker, a 4-byte
 * big-endian body length and the body. Start runs a background loop that reads whole frames and
 * raises PacketReceived. Send writes a frame under a semaphore and raises PacketSent. A closed
 * stream, a bad marker, an oversized length or an exception ends the loop through Stop, which
 * closes the socket and raises Stopped once. TcpCommunicationServer relies on Stopped to drop the
 * client.
 */
using System.Buffers;
using System.Net.Sockets;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Communication.SocketServer;

/// <summary>
/// TCP连接客户端。
/// </summary>
public class TcpCommunicationClient : ICommunicationClient
{
    /// <summary>
    /// Send compares this with the string's character count, while ReadPacket compares it with the
    /// body's byte count.
    /// </summary>
    private const int MaxDataLength = 100000;

    private TcpClient _tcpClient;
    /// <summary>
    /// 1 while the receive loop runs and 0 otherwise. It only changes through CompareExchange, so
    /// Start and Stop each take effect once.
    /// </summary>
    private int _isRunning;

    /// <summary>
    /// 本地连接地址。
    /// </summary>
    public System.Net.IPEndPoint LocalEndPoint { get; private set; }

    /// <summary>
    /// 远端连接地址。
    /// </summary>
    public System.Net.IPEndPoint RemoteEndPoint { get; private set; }

    /// <summary>
    /// 获取或设置是否已经连接。
    /// </summary>
    public bool Connected => _tcpClient.Connected;
    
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
    /// 停止连接时触发。
    /// </summary>
    public event EventHandler? Stopped;

    /// <summary>
    /// 客户端标识，即远端连接地址。
    /// </summary>
    public string ClientIdentifier => RemoteEndPoint.ToString();

    /// <summary>
    /// 创建Client并连接到远端IP。
    /// </summary>
    /// <param name="address">远端IP地址。</param>
    /// <param name="port">远端端口。</param>
    public TcpCommunicationClient(System.Net.IPAddress address, int port)
    {
        _tcpClient = new TcpClient();
        // A placeholder (IPAddress.None, port 0) until Connect fills in the real local endpoint.
        LocalEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.None, 0);
        RemoteEndPoint = new System.Net.IPEndPoint(address, port);
    }

    /// <summary>
    /// 从一个已有连接创建新Client。
    /// </summary>
    /// <param name="tcpClient">已有连接。</param>
    internal TcpCommunicationClient(TcpClient tcpClient)
    {
        _tcpClient = tcpClient;
        // An accepted socket is already connected, so both endpoints can be read directly.
        LocalEndPoint = (System.Net.IPEndPoint) tcpClient.Client.LocalEndPoint!;
        RemoteEndPoint = (System.Net.IPEndPoint) tcpClient.Client.RemoteEndPoint!;
    }

    /// <summary>
    /// 连接本地或远端的IP。
    /// </summary>
    /// <returns>异步连接任务</returns>
    public async Task Connect()
    {
        await _tcpClient.ConnectAsync(RemoteEndPoint.Address, RemoteEndPoint.Port);
        // The local endpoint is only known after connecting, once the OS has picked the local
        // port.
        LocalEndPoint = (System.Net.IPEndPoint) _tcpClient.Client.LocalEndPoint!;
    }

    /// <summary>
    /// 开始监听消息。
    /// </summary>
    public void Start()
    {
        // Nothing starts on a closed socket, and a second call on a running client does nothing.
        if (_tcpClient.Connected && Interlocked.CompareExchange(ref _isRunning, 1, 0) == 0)
        {
            Task.Run(async () =>
            {
                while (_isRunning == 1 && _tcpClient.Connected)
                {
                    string? data = await ReadPacket();
                    // Null covers every way the read can end: the peer closed, the marker was
                    // wrong, the length was invalid, or an exception was raised.
                    if (data == null)
                    {
                        Stop();
                        break;
                    }

                    try
                    {
                        // An exception thrown by a handler is turned into ClientException, and the
                        // loop keeps reading.
                        PacketReceived?.Invoke(this, new ClientPacketReceivedEventArgs(this, data));
                    }
                    catch (System.Exception ex)
                    {
                        OnClientException(ex);
                    }
                }
            });
        }
    }

    /// <summary>
    /// 停止监听消息。
    /// </summary>
    public void Stop()
    {
        // Only the call that flips the flag from 1 to 0 closes the socket and raises Stopped. A
        // repeated call does nothing.
        if (Interlocked.CompareExchange(ref _isRunning, 0, 1) == 1)
        {
            _tcpClient.Close();
            Stopped?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Holding this across the three writes keeps each frame's marker, length and body together
    /// when Send is called concurrently.
    /// </summary>
    private readonly SemaphoreSlim _sendSemaphorse = new(1);

    /// <summary>
    /// 发送消息。
    /// </summary>
    /// <param name="message">要发送的数据。</param>
    /// <returns>异步发送任务</returns>
    /// <exception cref="InvalidDataException">数据太长。</exception>
    /// <exception cref="ObjectDisposedException">客户端连接已关闭。</exception>
    public Task<bool> Send(Message message)
    {
        return Send(JsonConvert.SerializeObject(message), message);
    }

    /// <summary>
    /// 发送消息。
    /// </summary>
    /// <param name="data">要发送的数据。</param>
    /// <param name="message">Message类型。</param>
    /// <returns>异步发送任务。</returns>
    /// <exception cref="InvalidDataException">数据太长。</exception>
    /// <exception cref="ObjectDisposedException">客户端连接已关闭。</exception>
    public async Task<bool> Send(string data, Message? message = null)
    {
        // These checks throw to the caller. Write failures inside the try below are instead
        // reported through ClientException and a false result.
        if (data.Length > MaxDataLength)
        {
            throw new InvalidDataException("Data is too long");
        }

        if (_tcpClient.Connected == false)
        {
            throw new ObjectDisposedException("This client is closed");
        }

        var stream = _tcpClient.GetStream();
        // Marker bytes that ReadPacket expects at the start of every frame.
        var header = new byte[4];
        header[0] = 0xAA;
        header[1] = 0xBB;
        header[2] = 0xCC;
        header[3] = 0xDD;
        var buffer = System.Text.Encoding.UTF8.GetBytes(data);
        // The length is the UTF-8 byte count, not the character count. It is reversed on
        // little-endian hosts to get network order, so a 300-byte body is sent as 00 00 01 2C.
        var lengthBuffer = BitConverter.GetBytes(buffer.Length);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(lengthBuffer);
        }

        try
        {
            await _sendSemaphorse.WaitAsync().ConfigureAwait(false);
            try
            {
                await stream.WriteAsync(header).ConfigureAwait(false);
                await stream.WriteAsync(lengthBuffer).ConfigureAwait(false);
                await stream.WriteAsync(buffer).ConfigureAwait(false);
            }
            finally
            {
                _sendSemaphorse.Release();
            }

            // Raised after the semaphore is released, so a slow handler does not hold up other
            // senders.
            PacketSent?.Invoke(this, new ClientPacketSentEventArgs(this, data, message));
            return true;
        }
        catch (Exception e)
        {
            OnClientException(e);
            return false;
        }
    }
    private async Task<string?> ReadPacket()
    {
        try
        {
            var stream = _tcpClient.GetStream();
            // Four marker bytes followed by four length bytes.
            var headerBuffer = new byte[8];
            var currentHeaderOffset = 0;
            // ReadAsync may return fewer bytes than requested, so this loops until all 8 header
            // bytes arrive. A return of 0 means the peer closed the stream.
            while (currentHeaderOffset < headerBuffer.Length)
            {
                var count = await stream.ReadAsync(headerBuffer.AsMemory(currentHeaderOffset,
                    headerBuffer.Length - currentHeaderOffset));

                if (count == 0)
                {
                    // 流被客户端关闭。
                    return null;
                }

                currentHeaderOffset += count;
            }

            // A wrong marker skips the body. Control falls to the Stop below with no
            // ClientException, and the connection is closed.
            if (headerBuffer[0] == 0xAA
                && headerBuffer[1] == 0xBB
                && headerBuffer[2] == 0xCC
                && headerBuffer[3] == 0xDD)
            {
                if (BitConverter.IsLittleEndian)
                {
                    // Bytes 4 to 7 are reversed so that BitConverter decodes the big-endian length
                    // on a little-endian host. Bytes 00 00 01 2C read back as 300.
                    Array.Reverse(headerBuffer, 4, 4);
                }

                var length = BitConverter.ToInt32(headerBuffer, 4);
                // An oversized length throws, which the catch below reports before Stop closes the
                // connection. A negative length fails when the array is allocated and is handled
                // the same way.
                if (length > MaxDataLength)
                {
                    throw new InvalidDataException("Too long packet, ignore and disconnet");
                }

                // A zero length skips the loop and yields an empty string.
                var bodyBuffer = new byte[length];
                var currentBodyOffset = 0;
                while (currentBodyOffset < bodyBuffer.Length)
                {
                    var count = await stream.ReadAsync(bodyBuffer.AsMemory(currentBodyOffset,
                        bodyBuffer.Length - currentBodyOffset));

                    if (count == 0)
                    {
                        // 流被客户端关闭。
                        return null;
                    }

                    currentBodyOffset += count;
                }

                return System.Text.Encoding.UTF8.GetString(bodyBuffer);
            }
        }
        catch (Exception e)
        {
            OnClientException(e);
        }

        // Because this Stop has already cleared the flag, the loop's own Stop call that follows is
        // a no-op.
        Stop();
        return null;
    }

    private void OnClientException(Exception ex)
    {
        ClientException?.Invoke(this, new ClientExceptionEventArgs(this, ex));
    }
}

/// <summary>
/// 与客户端连接相关事件的参数。
/// </summary>
public class ClientEventArgs : EventArgs
{
    /// <summary>
    /// 收到消息的客户端。
    /// </summary>
    public TcpCommunicationClient Client { get; }

    /// <summary>
    /// 创建<see cref="ClientEventArgs"/>的新实例。
    /// </summary>
    /// <param name="client">收到消息的客户端。</param>
    public ClientEventArgs(TcpCommunicationClient client)
    {
        Client = client;
    }
}

/// <summary>
/// 与客户端连接异常事件的参数。
/// </summary>
public class ClientExceptionEventArgs : ClientEventArgs
{
    /// <summary>
    /// 引发异常的异常信息。
    /// </summary>
    public Exception Exception { get; }

    /// <summary>
    /// 创建<see cref="ClientExceptionEventArgs"/>的新实例。
    /// </summary>
    /// <param name="client">收到消息的客户端。</param>
    /// <param name="exception">引发异常的异常信息。</param>
    public ClientExceptionEventArgs(TcpCommunicationClient client, Exception exception)
        : base(client)
    {
        Exception = exception;
    }
}

/// <summary>
/// 客户端接收到消息事件的参数。
/// </summary>
public class ClientPacketReceivedEventArgs : ClientEventArgs
{
    /// <summary>
    /// 收到客户端发来的数据。
    /// </summary>
    public string Data { get; }

    /// <summary>
    /// 创建<see cref="ClientPacketReceivedEventArgs"/>的新实例。
    /// </summary>
    /// <param name="client">收到消息的客户端。</param>
    /// <param name="data">客户端发来的数据。</param>
    public ClientPacketReceivedEventArgs(TcpCommunicationClient client, string data)
        : base(client)
    {
        Data = data;
    }
}

/// <summary>
/// 客户端发送消息事件的参数。
/// </summary>
public class ClientPacketSentEventArgs : ClientEventArgs
{
    /// <summary>
    /// 发送的数据。
    /// </summary>
    public string Data { get; }

    /// <summary>
    /// 发送的消息。
    /// </summary>
    public Message? Message { get; }

    /// <summary>
    /// 创建<see cref="ClientPacketSentEventArgs"/>的新实例。
    /// </summary>
    /// <param name="client">收到消息的客户端。</param>
    /// <param name="data">发送的数据。</param>
    /// <param name="message">发送的消息。</param>
    public ClientPacketSentEventArgs(TcpCommunicationClient client, string data, Message? message)
        : base(client)
    {
        Data = data;
        Message = message;
    }
}
