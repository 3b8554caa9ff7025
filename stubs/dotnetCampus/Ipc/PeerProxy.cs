// Stand-in for dotnetCampus.Ipc: a connection from this endpoint to a peer's pipe.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using dotnetCampus.Ipc.Pipes;

namespace dotnetCampus.Ipc
{
    /// <summary>
    /// Sends requests and notifications to a peer; the peer answers requests on the same pipe.
    /// </summary>
    public class PeerProxy : IDisposable
    {
        private readonly NamedPipeClientStream _stream;
        private readonly SemaphoreSlim _writeLock = new(1, 1);
        private readonly ConcurrentDictionary<long, TaskCompletionSource<byte[]>> _pending = new();
        private long _lastId;

        private PeerProxy(string peerName, NamedPipeClientStream stream)
        {
            PeerName = peerName;
            _stream = stream;
        }

        public string PeerName { get; }

        public bool IsConnected { get; private set; } = true;

        /// <summary>
        /// Connects to the pipe <paramref name="peerName"/>, waiting until the peer serves it, and
        /// introduces this endpoint by <paramref name="localName"/>.
        /// </summary>
        internal static async Task<PeerProxy> ConnectAsync(string localName, string peerName, CancellationToken token)
        {
            var stream = new NamedPipeClientStream(".", peerName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                await stream.ConnectAsync(token).ConfigureAwait(false);
                var peer = new PeerProxy(peerName, stream);
                await peer.WriteAsync(IpcFrame.Hello, 0, Encoding.UTF8.GetBytes(localName)).ConfigureAwait(false);
                _ = peer.ReadResponsesAsync();
                return peer;
            }
            catch
            {
                await stream.DisposeAsync().ConfigureAwait(false);
                throw;
            }
        }

        public async Task<byte[]> GetResponseAsync(byte[] request)
        {
            var id = Interlocked.Increment(ref _lastId);
            var response = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[id] = response;
            try
            {
                await WriteAsync(IpcFrame.Request, id, request).ConfigureAwait(false);
                return await response.Task.ConfigureAwait(false);
            }
            finally
            {
                _pending.TryRemove(id, out _);
            }
        }

        public Task NotifyAsync(byte[] message) => WriteAsync(IpcFrame.Notify, 0, message);

        private async Task WriteAsync(byte kind, long id, byte[] payload)
        {
            await _writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await IpcFrame.WriteAsync(_stream, kind, id, payload, CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException)
            {
                IsConnected = false;
                throw;
            }
            finally
            {
                _writeLock.Release();
            }
        }

        private async Task ReadResponsesAsync()
        {
            try
            {
                while (await IpcFrame.ReadAsync(_stream, CancellationToken.None).ConfigureAwait(false) is { } frame)
                {
                    if (frame.Kind == IpcFrame.Response && _pending.TryRemove(frame.Id, out var response))
                    {
                        response.TrySetResult(frame.Payload);
                    }
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException)
            {
            }

            IsConnected = false;
            foreach (var response in _pending.Values)
            {
                response.TrySetException(new IOException($"The connection to {PeerName} is closed."));
            }
        }

        public void Dispose()
        {
            IsConnected = false;
            _stream.Dispose();
        }
    }
}
