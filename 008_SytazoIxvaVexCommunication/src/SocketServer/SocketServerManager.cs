/*
 * After the foundation stage and before the UI, this startup task creates the socket server
 * manager and registers it as ISocketServerManager. The manager starts a TCP server on a port the
 * operating system picks, and if that server starts, writes the port and process ID to the current
 * user's registry. It then starts a second server on the first free port from a fixed list,
 * retrying every 30 seconds until one starts. All servers share the same static handlers, which
 * log connection events and pass each received packet to the registered message dispatcher.
 */
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.StartupTaskFramework;

using dotnetCampus.ApplicationStartupManager;

using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Sytazo.IxvaVex.Communication.SocketServer
{
    [StartupTask(BeforeTasks = StartupTaskNames.UI, AfterTasks = StartupTaskNames.Foundation, CriticalLevel = StartupCriticalLevel.High)]
    public sealed class SocketServerStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            // The manager, and with it both servers, is created here during startup, and the
            // factory returns this same object on every lookup.
            var socketServerManger = new SocketServerManager();
            Container.Current.Set<ISocketServerManager>(() => socketServerManger);
            return base.RunAsync(context);
        }
    }

    /// <summary>
    /// Socket服务器管理器
    /// </summary>
    public class SocketServerManager : ISocketServerManager
    {
        public int Port { get; }
        /// <summary>
        /// Holds the first list entry until a static-port server starts, so until then it can name
        /// a port that is not listening.
        /// </summary>
        public int StaticPort { get; private set; } = 49638;

        private readonly int[] _staticPortList = new[]
        {
            49638,
            14384,
            7425
        };

        public SocketServerManager()
        {
            // Binding to port 0 lets the operating system choose a free port, which is read back
            // and released so the server can take it.
            Port = FindPort();
            if (StartServer(new TcpCommunicationServer(Port)))
            {
                try
                {
                    // Written only after the server has started, so the stored port refers to a
                    // listening server of this process.
                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Velsatec\IxvaVex", "SocketPort", Port, RegistryValueKind.DWord);
                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Velsatec\IxvaVex", "ProcessID", Environment.ProcessId, RegistryValueKind.DWord);
                }
                catch (Exception e)
                {
                    Log.Error($"[SocketServerManager] Set Registry Value Failed", e);
                }
            }

            // Not awaited: the first pass over the list runs synchronously, so if a listed port is
            // free, StaticPort is already set when the constructor returns; otherwise retries
            // continue in the background.
            StartStaticPortServer();
        }

        private async void StartStaticPortServer()
        {
            while (true)
            {
                // Ports are tried in list order and the first that starts wins; for example, if
                // 49638 is taken and 14384 is free, StaticPort becomes 14384.
                for (var i = 0; i < _staticPortList.Length; i++)
                {
                    if (StartServer(new TcpCommunicationServer(_staticPortList[i])))
                    {
                        StaticPort = _staticPortList[i];
                        return;
                    }
                }
                await Task.Delay(TimeSpan.FromSeconds(30));
            }
        }

        private static int FindPort()
        {
            var l = new TcpListener(new IPEndPoint(IPAddress.Any, 0));
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// 启动并注册事件回调
        /// </summary>
        /// <param name="server"></param>
        /// <returns></returns>
        private static bool StartServer(TcpCommunicationServer server)
        {
            // Handlers are attached before Start so no event raised during startup is missed.
            server.ClientConnected += OnClientConnected;
            server.ClientDisconnected += OnClientDisconnected;
            server.PacketReceived += OnPacketReceived;
            server.PacketSent += OnPacketSent;
            server.ClientException += OnClientException;
            server.ServerException += OnServerException;
            try
            {
                server.Start();
            }
            catch (Exception e)
            {
                Log.Error($"StartServerFailed: {server.LocalEndPoint}{Environment.NewLine}{e}");
                // On failure the handlers are detached and the server stopped, so the failed
                // server keeps no references to these handlers.
                server.ClientConnected -= OnClientConnected;
                server.ClientDisconnected -= OnClientDisconnected;
                server.PacketReceived -= OnPacketReceived;
                server.PacketSent -= OnPacketSent;
                server.ClientException -= OnClientException;
                server.ServerException -= OnServerException;
                server.Stop();
                return false;
            }
            return true;
        }

        private static void OnClientConnected(object? sender, ClientEventArgs e)
        {
            Log.Info($"{e.Client.RemoteEndPoint} connected.");
        }
        private static void OnClientDisconnected(object? sender, ClientEventArgs e)
        {
            Log.Info($"{e.Client.RemoteEndPoint} disconnected.");
        }
        private static void OnPacketReceived(object? sender, ClientPacketReceivedEventArgs e)
        {
            var client = e.Client;
            // The dispatcher is fetched from the container and cast to the concrete
            // MessageDispatcher for every packet; any exception here closes that client's
            // connection.
            try
            {
                ((MessageDispatcher)Container.Current.Get<IMessageDispatcher>()).DispatchMessage(client, e.Data);
            }
            catch (Exception ex)
            {
                Log.Warn($"OnPacketReceived exception:{Environment.NewLine}{ex}");
                client.Stop();
            }
        }
        private static void OnPacketSent(object? sender, ClientPacketSentEventArgs e)
        {
            try
            {
                // Logs only when the packet has a message whose NoCommunicationLog is false; with
                // a null message the comparison gives false, so nothing is logged.
                if (e.Message?.NoCommunicationLog == false)
                {
                    Log.Info($"{e.Client.RemoteEndPoint} Sent message: {e.Data}");
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"OnPacketSent exception:{Environment.NewLine}{ex}");
            }
        }
        private static void OnClientException(object? sender, ClientExceptionEventArgs e)
        {
            Log.Warn($"ClientException: {e.Client.RemoteEndPoint}{Environment.NewLine}{e.Exception}");
        }
        private static void OnServerException(object? sender, ServerExceptionEventArgs e)
        {
            Log.Error(e.Exception.ToString());
        }
    }
}
