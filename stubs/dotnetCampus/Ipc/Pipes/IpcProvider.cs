// Stand-in for dotnetCampus.Ipc: an IPC endpoint that serves its own named pipe and connects to peers' pipes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using dotnetCampus.Ipc.Context;

namespace dotnetCampus.Ipc.Pipes
{
    public class IpcProvider : IDisposable
    {
        private readonly CancellationTokenSource _disposed = new();
        private readonly Dictionary<string, Task<PeerProxy>> _peers = new();
        private readonly List<Stream> _connections = new();

        /// <summary>
        /// An endpoint with a pipe name of its own, for a process that only calls peers.
        /// </summary>
        public IpcProvider() : this(Guid.NewGuid().ToString("N"))
        {
        }

        public IpcProvider(string pipeName, IpcConfiguration? ipcConfiguration = null)
        {
            IpcServerName = pipeName;
            IpcConfiguration = ipcConfiguration ?? new IpcConfiguration();
        }

        /// <summary>
        /// The pipe this endpoint serves; peers connect to it by this name.
        /// </summary>
        public string IpcServerName { get; }

        public IpcConfiguration IpcConfiguration { get; }

        /// <summary>
        /// Answers a request: (the peer's name, request) gives the response.
        /// </summary>
        public Func<string, byte[], Task<byte[]>>? RequestHandler { get; set; }

        /// <summary>
        /// Receives a notification: (the peer's name, message).
        /// </summary>
        public Action<string, byte[]>? NotifyHandler { get; set; }

        public void StartServer()
        {
            _ = AcceptAsync(_disposed.Token);
        }

        /// <summary>
        /// Returns the connection to <paramref name="peerName"/>, connecting to its pipe first if needed.
        /// </summary>
        public Task<PeerProxy> GetAndConnectToPeerAsync(string peerName)
        {
            lock (_peers)
            {
                if (!_peers.TryGetValue(peerName, out var peer) || peer.IsFaulted || peer.IsCanceled
                    || peer.IsCompletedSuccessfully && !peer.Result.IsConnected && IpcConfiguration.AutoReconnectPeers)
                {
                    if (peer?.IsCompletedSuccessfully == true)
                    {
                        peer.Result.Dispose();
                    }

                    // Waits until the peer serves its pipe; other peers are not held up meanwhile.
                    peer = PeerProxy.ConnectAsync(IpcServerName, peerName, _disposed.Token);
                    _peers[peerName] = peer;
                }

                return peer;
            }
        }

        private async Task AcceptAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var server = new NamedPipeServerStream(IpcServerName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    lock (_connections)
                    {
                        _connections.Add(server);
                    }

                    await server.WaitForConnectionAsync(token).ConfigureAwait(false);
                }
                catch (Exception e) when (e is OperationCanceledException or ObjectDisposedException)
                {
                    await server.DisposeAsync().ConfigureAwait(false);
                    return;
                }

                _ = ServeAsync(server, token);
            }
        }

        private async Task ServeAsync(NamedPipeServerStream server, CancellationToken token)
        {
            try
            {
                if (await IpcFrame.ReadAsync(server, token).ConfigureAwait(false) is not { Kind: IpcFrame.Hello } hello)
                {
                    return;
                }

                var peerName = Encoding.UTF8.GetString(hello.Payload);
                // Messages of one peer are handled one by one, in order (IpcTaskScheduling.LocalOneByOne).
                while (await IpcFrame.ReadAsync(server, token).ConfigureAwait(false) is { } frame)
                {
                    if (frame.Kind == IpcFrame.Request)
                    {
                        var response = RequestHandler is { } handler ? await handler(peerName, frame.Payload).ConfigureAwait(false) : Array.Empty<byte>();
                        await IpcFrame.WriteAsync(server, IpcFrame.Response, frame.Id, response, token).ConfigureAwait(false);
                    }
                    else if (frame.Kind == IpcFrame.Notify)
                    {
                        NotifyHandler?.Invoke(peerName, frame.Payload);
                    }
                }
            }
            catch (Exception e) when (e is IOException or OperationCanceledException or ObjectDisposedException)
            {
            }
            finally
            {
                lock (_connections)
                {
                    _connections.Remove(server);
                }

                await server.DisposeAsync().ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            _disposed.Cancel();
            lock (_connections)
            {
                foreach (var connection in _connections)
                {
                    connection.Dispose();
                }
            }

            lock (_peers)
            {
                foreach (var peer in _peers.Values.Where(p => p.IsCompletedSuccessfully))
                {
                    peer.Result.Dispose();
                }
            }
        }
    }
}
