/*
 * Gives each connection its own TCP listener on a system-chosen port. A port request creates or
 * restarts that connection's server and replies with its port. A stop request stops the server but
 * keeps the entry, and the entry is removed and stopped when the connection itself stops.
 * GetByClient returns the server for a connection, or null if it has none.
 */
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using System;
using System.Collections.Concurrent;

namespace Sytazo.IxvaVex.CommonAssistant
{
    public class NetworkPenetrationManager : INetworkPenetrationManager
    {
        /// <summary>
        /// Keyed by the connection instance; an entry lives from the first port request until that
        /// connection raises Stopped.
        /// </summary>
        private readonly ConcurrentDictionary<ICommunicationClient, NetworkPenetrationServer> _servers = new ConcurrentDictionary<ICommunicationClient, NetworkPenetrationServer>();

        public NetworkPenetrationManager()
        {
            var dispatcher = Composition.Container.Current.Get<IMessageDispatcher>();
            dispatcher.RegisterMessageType<object>(99999, 9011, OnRequestNetworkPenetrationPort);
            dispatcher.RegisterMessageType<object>(99999, 9013, OnRequestStopNetworkPenetration);
        }

        public INetworkPenetrationServer? GetByClient(ICommunicationClient client)
        {
            NetworkPenetrationServer? serverInfo;
            _servers.TryGetValue(client, out serverInfo);
            return serverInfo;
        }

        private void OnRequestNetworkPenetrationPort(ICommunicationClient client, Message<MessageContent<object>, object> msg)
        {
            NetworkPenetrationServer? server;
            if (_servers.TryGetValue(client, out server))
            {
                // Start does nothing if the server is already running, so a repeated request just
                // reports the current port.
                server.Start();
            }
            else
            {
                server = new NetworkPenetrationServer();
                // Subscribed once, when the entry is first created.
                client.Stopped += OnClientStop;
                server.Start();
                _servers.TryAdd(client, server);
            }
            client.Send(msg.MakeResponse(99999, 9012, new { Port = server.LocalEndPoint.Port }));
        }

        private void OnRequestStopNetworkPenetration(ICommunicationClient client, Message<MessageContent<object>, object> msg)
        {
            if (_servers.TryGetValue(client, out var server))
            {
                // The entry is kept, so a later port request restarts this same server, possibly
                // on a new port.
                server.Stop();
            }
        }

        private void OnClientStop(object? sender, EventArgs e)
        {
            if (sender is ICommunicationClient client)
            {
                client.Stopped -= OnClientStop;
                _servers.TryRemove(client, out var server);
                server?.Stop();
            }
        }
    }
}
