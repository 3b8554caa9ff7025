/*
 * Keeps the list of peers that have completed a handshake and enforces the handshake for all other
 * traffic. The constructor registers handshake, heartbeat and disconnect handlers on the message
 * dispatcher, plus a pre-dispatch hook that rejects senders not in the list; any accepted message
 * refreshes the sender's last-heartbeat time. A background loop drops clients that have been
 * silent longer than the configured timeout. Clients also leave when their connection stops or
 * when the out-of-class server-sent event arrives. All list access goes through one reader-writer
 * lock, and each add or remove raises ClientChanged.
 */
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Sytazo.IxvaVex.CommonAssistant.Messages;
using Sytazo.IxvaVex.Utils;
using Sytazo.Udi.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.CommonAssistant
{
    class ClientManager : IClientManager
    {
        /// <summary>
        /// Event type that is subscribed on the UdiClient and matched against incoming server-sent
        /// events.
        /// </summary>
        private const string OneKeyOutOfClass = "/v1/velsatec/launcher/onekey/outofclass";

        /// <summary>
        /// Writers first take the upgradeable read lock and upgrade to the write lock only after
        /// checking the list, so no other writer can change the list between the check and the
        /// change. Only one thread at a time can hold the upgradeable lock.
        /// </summary>
        private ReaderWriterLockSlim _clientsLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Holds only clients that passed the handshake and any token check; every lookup matches
        /// by the CommunicationClient instance.
        /// </summary>
        private List<Client> _clients { get; } = new List<Client>();

        public ClientManager()
        {
            var dispatcher = Container.Current.Get<IMessageDispatcher>();

            // The UdiClient is resolved asynchronously, so the event subscription is attached some
            // time after the dispatcher registrations below. If that task faulted, t.Result
            // rethrows and no subscription is made.
            Container.Current.GetAsync<UdiClient>().ContinueWith(t =>
            {
                var client = t.Result;
                client.SubscribeEvent(OneKeyOutOfClass);
                client.SSEMessageReceived += UdiClient_SSEMessageReceived;
            });

            dispatcher.RegisterMessageType<RequestShakeHandsMessageBody>(99999, 9001, OnShakeHands);
            dispatcher.RegisterMessageType<object>(99999, 9003, OnHeartBeat, true);
            dispatcher.RegisterMessageType<object>(99999, 9007, OnDisconnect);

            // The hook runs before each dispatched message, and it is where unhandshaken senders
            // are rejected.
            dispatcher.BeforeDispatchMessage += MessageDispatcher_BeforeDispatchMessage;
            CleanTimeoutClients();
        }

        private void UdiClient_SSEMessageReceived(object sender, System.Net.ServerSentEvents.SseItem<string> e)
        {
            if (e.EventType == OneKeyOutOfClass)
            {
                // GetClients returns a copy made under the read lock, so each Disconnect runs
                // without the lock held.
                GetClients().ForEach(c => c.Disconnect(DisconnectReason.Normal));
            }
        }

        public event EventHandler<ClientChangedEventArgs>? ClientChanged;

        private void CleanTimeoutClients()
        {
            // With the default of 30 seconds the loop wakes every 15 seconds, so a silent client
            // is dropped between about 30 and 45 seconds after its last message.
            var seconds = SIA.AppConfigurator.Of<ClientManagerConfiguration>().HeartBeatTimeout;
            var timeout = TimeSpan.FromSeconds(seconds);
            Task.Run(async () =>
            {
                while (true)
                {
                    _clientsLock.EnterUpgradeableReadLock();
                    try
                    {
                        // Iterates a copy because calling Remove inside the loop would otherwise
                        // invalidate the enumerator.
                        foreach (var client in _clients.ToArray())
                        {
                            var elapsed = (DateTime.Now - client.LastHeartBeatTime);
                            if (elapsed.TotalSeconds > timeout.TotalSeconds)
                            {
                                _clientsLock.EnterWriteLock();
                                try
                                {
                                    // If Remove returns false, the Stopped handler already took
                                    // this client, so no second disconnect or event follows. The
                                    // Stopped handler is detached before Disconnect so this client
                                    // is not processed again through that path.
                                    if (_clients.Remove(client))
                                    {
                                        Log.Info($"Disconnect {client.CommunicationClient.ClientIdentifier} for heartbeat timeout. LastHeartBeatTime: {client.LastHeartBeatTime}");
                                        client.CommunicationClient.Stopped -= CommunicationClient_Stopped;
                                        client.Disconnect(DisconnectReason.Timeout);
                                        OnClientChanged(null, new IClient[] { client });
                                    }
                                }
                                finally
                                {
                                    _clientsLock.ExitWriteLock();
                                }
                            }
                        }
                    }
                    finally
                    {
                        _clientsLock.ExitUpgradeableReadLock();
                    }
                    // Waits outside the lock, so handshakes and lookups are blocked only while a
                    // sweep runs.
                    await Task.Delay(timeout / 2);
                }
            });
        }

        /// <summary>
        /// A repeated handshake on a connection already in the list gets another success reply and
        /// is not added twice. A new handshake builds a Client from the sender's app code and
        /// message body. If the body carries a token that differs from the provider's current
        /// token, the peer gets Result 1 and an InvalidToken disconnect and is never added; a null
        /// token skips the check.
        /// </summary>
        private void OnShakeHands(ICommunicationClient communicationClient, Message<MessageContent<RequestShakeHandsMessageBody>, RequestShakeHandsMessageBody> message)
        {
            _clientsLock.EnterUpgradeableReadLock();
            try
            {
                if (_clients.Any(c => c.CommunicationClient == communicationClient))
                {
                    //已经握过手了
                    Log.Warn("Duplicate Shake Hands. " + communicationClient.ClientIdentifier);
                    ResponseHandShake(communicationClient, message);
                    return;
                }
                // The upgrade happens only after the duplicate check. Because the upgradeable lock
                // is exclusive, two handshakes on the same connection cannot both pass it.
                _clientsLock.EnterWriteLock();
                try
                {
                    var client = new Client(communicationClient, message.FromAppCode, message.Body.ClientName, message.Body.ClientId, message.Body.Uid);
                    if (message.Body.Token != null)
                    {
                        var token = message.Body.Token.GetValueOrDefault();
                        if (Container.Current.Get<IQrcodeTokenProvider>().GetCurrentToken() != token)
                        {
                            client.CommunicationClient.Send(message.MakeResponse(99999, 9002,
                                new ResponseShakeHandsMessageBody()
                                {
                                    Protocol = 5,
                                    Result = 1
                                }));
                            client.Disconnect(DisconnectReason.InvalidToken);
                            return;
                        }
                    }
                    // The client is added before the success reply, and the reply is sent while
                    // the write lock is still held. Any message the peer sends after reading the
                    // reply therefore finds the client in the list.
                    _clients.Add(client);
                    ResponseHandShake(communicationClient, message);
                    // Subscribed only on success, so connections rejected for a bad token never
                    // reach CommunicationClient_Stopped.
                    communicationClient.Stopped += CommunicationClient_Stopped;
                    OnClientChanged(new IClient[] { client }, null);
                }
                finally
                {
                    _clientsLock.ExitWriteLock();
                }
            }
            finally
            {
                _clientsLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Result 0 marks success, and the reply carries this machine's host name.
        /// </summary>
        private static void ResponseHandShake(ICommunicationClient communicationClient, Message<MessageContent<RequestShakeHandsMessageBody>, RequestShakeHandsMessageBody> message)
        {
            communicationClient.Send(message.MakeResponse(99999, 9002,
                new ResponseShakeHandsMessageBody()
                {
                    Protocol = 5,
                    ClientName = GetComputerName(),
                    Result = 0
                }));
        }

        /// <summary>
        /// Asks GetComputerNameEx for the DNS host name using a 255-character buffer, and falls
        /// back to Environment.MachineName when the call reports failure.
        /// </summary>
        private static string GetComputerName()
        {
            LPWSTR computerName = new LPWSTR(255);
            DWORD size = 255;
            if (Kernel32Wrapper.GetComputerNameEx(COMPUTER_NAME_FORMAT.ComputerNameDnsHostname, computerName, ref size))
            {
                return computerName.ToString();
            }
            else
            {
                return Environment.MachineName;
            }
        }

        /// <summary>
        /// Detaches itself first so each connection is handled once, then removes the matching
        /// client, if any, and raises ClientChanged. Exceptions are logged rather than passed back
        /// to whatever raised Stopped.
        /// </summary>
        private void CommunicationClient_Stopped(object? sender, EventArgs e)
        {
            var communication = sender as ICommunicationClient;
            if (communication != null)
            {
                try
                {
                    communication.Stopped -= CommunicationClient_Stopped;
                    _clientsLock.EnterUpgradeableReadLock();
                    try
                    {
                        var client = _clients.FirstOrDefault(x => x.CommunicationClient == communication);
                        if (client != null)
                        {
                            _clientsLock.EnterWriteLock();
                            try
                            {
                                if (_clients.Remove(client))
                                {
                                    OnClientChanged(null, new IClient[] { client });
                                }
                            }
                            finally
                            {
                                _clientsLock.ExitWriteLock();
                            }
                        }
                    }
                    finally
                    {
                        _clientsLock.ExitUpgradeableReadLock();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Handle CommunicationClient_Stopped failed:", ex);
                }
            }
        }

        private void OnHeartBeat(ICommunicationClient communicationClient, Message<MessageContent<object>, object> message)
        {
            // A read lock is enough here because only the client's timestamp changes, not the
            // list.
            _clientsLock.EnterReadLock();
            try
            {
                var client = _clients.SingleOrDefault(x => x.CommunicationClient == communicationClient);
                if (client != null)
                {
                    client.LastHeartBeatTime = DateTime.Now;
                }
                // The reply goes to any sender, handshaken or not, because heartbeats are exempt
                // from the pre-dispatch check. Communication logging is turned off for this reply.
                var response = message.MakeResponse(99999, 9004, (object)null);
                response.NoCommunicationLog = true;
                communicationClient.Send(response);
            }
            finally
            {
                _clientsLock.ExitReadLock();
            }
        }

        private void OnDisconnect(ICommunicationClient communicationClient, Message<MessageContent<object>, object> message)
        {
            communicationClient.Stop();
        }

        /// <summary>
        /// Null arguments become an empty array so handlers never see null, and handler exceptions
        /// are logged instead of escaping. Every caller raises this while holding the write lock,
        /// so handlers must not take _clientsLock.
        /// </summary>
        private void OnClientChanged(IClient[]? addedClients, IClient[]? removedClients)
        {
            try
            {
                ClientChanged?.Invoke(this, new ClientChangedEventArgs(addedClients ?? Collections.EmptyArray<IClient>.Value, removedClients ?? Collections.EmptyArray<IClient>.Value));
            }
            catch (Exception ex)
            {
                Log.Error("OnClientChanged:", ex);
            }
        }

        private void MessageDispatcher_BeforeDispatchMessage(object? sender, BeforeDispatchMessageEventArgs e)
        {
            // Handshake and heartbeat messages pass without a list entry, because a peer has to
            // handshake before it can be in the list.
            if (e.MessageID == 99999 && (e.ContentID == 9003 || e.ContentID == 9001))
            {
                return;
            }
            _clientsLock.EnterReadLock();
            try
            {
                var client = _clients.FirstOrDefault(x => x.CommunicationClient == e.Client);
                if (client == null)
                {
                    e.IsAbort = true;
                    Log.Info("Disconnect " + e.Client.ClientIdentifier + " for no handshake.");
                    e.Client.Send<DisconnectFromPCMessageBody>(99999, 9008, new DisconnectFromPCMessageBody() { Reason = DisconnectReason.NoHandshake }, false);
                    e.Client.Stop();
                }
                else
                {
                    // Any accepted message counts as a heartbeat, so an active peer stays
                    // connected without sending 9003.
                    client.LastHeartBeatTime = DateTime.Now;
                }
            }
            finally
            {
                _clientsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns a new list, so callers can iterate it or act on it after the lock is released.
        /// </summary>
        public List<Api.IClient> GetClients()
        {
            _clientsLock.EnterReadLock();
            try
            {
                return _clients.Select(x => x as IClient).ToList();
            }
            finally
            {
                _clientsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns null for a connection that has not completed a handshake or has already been
        /// removed.
        /// </summary>
        public Api.IClient? GetByCommunicationClient(ICommunicationClient communicationClient)
        {
            _clientsLock.EnterReadLock();
            try
            {
                return _clients.FirstOrDefault(x => x.CommunicationClient == communicationClient);
            }
            finally
            {
                _clientsLock.ExitReadLock();
            }
        }
    }
}
