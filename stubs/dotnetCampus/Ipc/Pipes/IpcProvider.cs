// Stand-in for dotnetCampus.Ipc: an IPC endpoint that serves its own named pipe and connects to peers' pipes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using dotnetCampus.Ipc.Context;

namespace dotnetCampus.Ipc.Pipes
{
    public class IpcProvider : IDisposable
    {
        private readonly CancellationTokenSource _disposed = new();
        private readonly Dictionary<string, PeerProxy> _peers = new();
        private readonly SemaphoreSlim _peersLock = new(1, 1);
        private readonly List<Stream> _connections = new();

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
        public async Task<PeerProxy> GetAndConnectToPeerAsync(string peerName)
        {
            await _peersLock.WaitAsync(_disposed.Token).ConfigureAwait(false);
            try
            {
                if (_peers.TryGetValue(peerName, out var peer) && (peer.IsConnected || !IpcConfiguration.AutoReconnectPeers))
                {
                    return peer;
                }

                peer?.Dispose();
                peer = await PeerProxy.ConnectAsync(IpcServerName, peerName, _disposed.Token).ConfigureAwait(false);
                _peers[peerName] = peer;
                return peer;
            }
            finally
            {
                _peersLock.Release();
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

            foreach (var peer in _peers.Values)
            {
                peer.Dispose();
            }
        }
    }
}
