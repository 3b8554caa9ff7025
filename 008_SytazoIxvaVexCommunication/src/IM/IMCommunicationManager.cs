using Sytazo.Composition;
using Sytazo.InstantMessaging;
using Sytazo.InstantMessaging.DataModel;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.IxvaVex.Communication.IM
{
    /// <summary>
    /// 即时通讯通道：收到的单聊信令当作发信手机的消息交给消息调度器，回复经即时通讯发回该手机。
    /// </summary>
    public class IMCommunicationManager
    {
        private readonly Dictionary<(string AppId, string Uid, PlatformType Platform), IMCommunicationClient> _clients = new();

        private ImService? _imService;

        public void Run()
        {
            _imService = ((InstantMessagingProvider)Container.Current.Get<IInstantMessageProvider>()).ImService;
            _imService.SingleCommandReceived += OnSingleCommandReceived;
            _imService.Disconnected += OnDisconnected;
        }

        private void OnSingleCommandReceived(object? sender, IMSingleCommandEventArgs e)
        {
            var client = GetOrAddClient(e.Sources);
            try
            {
                ((MessageDispatcher)Container.Current.Get<IMessageDispatcher>()).DispatchMessage(client, e.Data);
            }
            catch (Exception ex)
            {
                Log.Warn($"[IM] OnSingleCommandReceived exception:{Environment.NewLine}{ex}");
                client.Stop();
            }
        }

        private IMCommunicationClient GetOrAddClient(MessageSources sources)
        {
            var key = (sources.AppId, sources.Uid, sources.Platform);
            lock (_clients)
            {
                if (!_clients.TryGetValue(key, out var client))
                {
                    client = new IMCommunicationClient(_imService!, sources);
                    client.Stopped += (_, _) =>
                    {
                        lock (_clients)
                        {
                            _clients.Remove(key);
                        }
                    };
                    client.Start();
                    _clients[key] = client;
                    Log.Info($"{client.ClientIdentifier} connected.");
                }
                return client;
            }
        }

        /// <summary>
        /// 即时通讯断开时，经它连接的手机都断开。
        /// </summary>
        private void OnDisconnected(object? sender, EventArgs e)
        {
            IMCommunicationClient[] clients;
            lock (_clients)
            {
                clients = _clients.Values.ToArray();
            }
            foreach (var client in clients)
            {
                client.Stop();
            }
        }
    }
}
