/*
 * Wraps a TCP listener on all interfaces and a system-chosen port, which can be started and
 * stopped repeatedly. An atomic flag makes both Start and Stop idempotent. GetTcpClientAsync
 * accepts one incoming connection, discarding up to three that look unusable, and returns null
 * once the listener is stopped or fails.
 */
using Sytazo.IO;
using Sytazo.IxvaVex.Api.Communication;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.CommonAssistant
{
    public class NetworkPenetrationServer : INetworkPenetrationServer
    {
        private readonly TcpListener _listener;
        /// <summary>
        /// 1 while the listener runs, 0 otherwise; it is changed only through Interlocked, so
        /// concurrent Start or Stop calls take effect once.
        /// </summary>
        private int _isRunning;

        public IPEndPoint LocalEndPoint { get; private set; }

        public NetworkPenetrationServer()
        {
            _listener = new TcpListener(IPAddress.Any, 0);
            LocalEndPoint = (IPEndPoint)_listener.LocalEndpoint;
        }

        public void Start()
        {
            if(Interlocked.CompareExchange(ref _isRunning, 1, 0) == 0)
            {
                _listener.Start();
                // Re-read after binding, because a listener created with port 0 reports its real
                // port only now, and a restart may get a different one.
                LocalEndPoint = (IPEndPoint)_listener.LocalEndpoint;
                Log.Info($"[NetworkPenetrationServer] Start {LocalEndPoint}");
            }
        }

        public void Stop()
        {
            if (Interlocked.CompareExchange(ref _isRunning, 0, 1) == 1)
            {
                _listener.Stop();
                Log.Info($"[NetworkPenetrationServer] Stop {LocalEndPoint}");
            }
        }

        public async Task<TcpClient> GetTcpClientAsync()
        {
            int retryCount = 0;
            while (retryCount < 3)
            {
                try
                {
                    var tcpClient = await _listener.AcceptTcpClientAsync();
                    // 某些电脑上 VPN 连接后可能会监听到多余的请求，这些请求并不应该回应，否则会导致后续握手消息粘包
                    // 需要通过检查连接状态来识别该消息
                    if (tcpClient.Client.Poll(10, SelectMode.SelectRead))
                    {
                        tcpClient.Close();
                        retryCount++;
                        continue;
                    }
                    return tcpClient;
                }
                catch (ObjectDisposedException) when (_isRunning == 0)
                {
                    // Stop clears the flag before stopping the listener, so an accept cut short by
                    // Stop is treated here as a normal shutdown.
                    return null;
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // 有可能会 client 发多余的请求 server 应该 AcceptTcpClientAsync 到然后直接 Close 掉继续接受
                    retryCount++;
                    continue;
                }
                catch (Exception ex)
                {
                    // Any other error stops the listener, so later accepts need Start to be called
                    // again.
                    Stop();
                    Log.Error("[NetworkPenetrationServer] Error", ex);
                    return null;
                }
            }
            return null;
        }
    }
}
