/*
 * Registers handlers for WebRtc-category messages with the dispatcher and tracks which single
 * client owns the mirroring session. A start request claims ownership under the lock. It is
 * rejected with code -3 if another client already owns the session, and with -1 if the offer is
 * empty. Otherwise the handler awaits MirrorManager.StartMirror and replies with 0 or -2 plus the
 * SDP answer. Candidate, stop and orientation messages take effect only when they come from the
 * owning client. Ownership is cleared when that client is removed, asks to stop, or fails to
 * start, in which cases EndMirror is also called, and when the mirror stops by itself.
 */
using System;
using System.Linq;
using Sytazo.Composition;
using Sytazo.Net.WebServices.EventReport;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Sytazo.IxvaVex.WebRtcAssistant.Models;
using Sytazo.IxvaVex.WebRtcAssistant.UI;
using Sytazo.IO;
using Newtonsoft.Json.Linq;

namespace Sytazo.IxvaVex.WebRtcAssistant.Message
{
    internal class WebRtcMessageHandler
    {
        /// <summary>
        /// Sent to clients as the version in the protocol version reply.
        /// </summary>
        private const int ProtocolVersion = 1;
        /// <summary>
        /// The client owning the current mirroring session, or null when there is none; every write
        /// happens under _lock.
        /// </summary>
        private IClient? _currentRtcClient;
        private readonly object _lock = new();

        public WebRtcMessageHandler()
        {
            // Each registration binds an id from WebRtcMessageIds to the body type the dispatcher
            // deserializes into; the version request and end request carry no typed body, so they
            // take a raw JObject.
            var messageDispatcher = Container.Current.Get<IMessageDispatcher>();
            messageDispatcher.RegisterMessageType<JObject>(MessageCategory.WebRtc, WebRtcMessageIds.RequestProtocolVersion, OnRequestProtocolVersion, false);
            messageDispatcher.RegisterMessageType<StartMirrorMessageContent>(MessageCategory.WebRtc, WebRtcMessageIds.StartMirror, OnStartMessage, false);
            messageDispatcher.RegisterMessageType<GatherCandidatesMessageContent>(MessageCategory.WebRtc, WebRtcMessageIds.ReceiveCanditates, OnReceiveCandidates, false);
            messageDispatcher.RegisterMessageType<JObject>(MessageCategory.WebRtc, WebRtcMessageIds.MobileEndMirror, OnStopMessage, false);
            messageDispatcher.RegisterMessageType<MobileOrientationChangeMessageContent>(MessageCategory.WebRtc, WebRtcMessageIds.MobileOrientationChange, OnOrientationChanged, false);
            
            // Both subscriptions let ownership be dropped when the owning client disappears or the
            // mirror ends on its own.
            Container.Current.Get<IClientManager>().ClientChanged += OnClientChanged;
            MirrorManager.StopMirrorBySelf += OnStopMirrorBySelf;
        }

        private void OnClientChanged(object sender, ClientChangedEventArgs e)
        {
            // Only removal of the owning client ends the mirror; other clients leaving have no
            // effect.
            if (e.RemovedClients.Any(x => x == _currentRtcClient))
            {
                lock (_lock)
                {
                    _currentRtcClient = null;
                }
                // Ownership is cleared first, and EndMirror runs outside the lock.
                MirrorManager.EndMirror();
            }
        }

        private void OnRequestProtocolVersion(ICommunicationClient client, Message<MessageContent<JObject>, JObject> message)
        {
            // 返回当前协议的版本号
            client.Send(message.MakeResponse(MessageCategory.WebRtc, WebRtcMessageIds.ResponseProtocolVersion, new { version = ProtocolVersion }));
        }

        private async void OnStartMessage(ICommunicationClient client, Message<MessageContent<StartMirrorMessageContent>, StartMirrorMessageContent> message)
        {
            IClient? target = Container.Current.Get<IClientManager>().GetByCommunicationClient(client);
            lock (_lock)
            {
                // Example: client A owns the session and client B sends a start, so B gets -3 and
                // A stays owner; if A sends a start again it passes this check because it equals
                // the owner.
                if (_currentRtcClient != null && _currentRtcClient != target)
                {
                    Log.Warn("[StartRtcMirror] 当前已经有投屏连接，无法开始新的投屏");
                    client.Send(message.MakeResponse(MessageCategory.WebRtc, WebRtcMessageIds.StartMirrorReply, new StartMirrorReplyMessageContent{Code = -3, Reason = "当前已经有投屏连接，无法开始新的投屏", TraceId = message.TraceID}));
                    return;
                }
                _currentRtcClient = target;
                SIA.Collection.ReportEvent(EventIds.RtcReceiveStartMirror, _currentRtcClient?.Uid);
            }

            // Code -1 marks a missing or empty offer.
            if (string.IsNullOrEmpty(message.Body?.Offer))
            {
                Log.Warn("[StartRtcMirror] 收到的参数异常 offer:" + message.Body?.Offer);
                client.Send(message.MakeResponse(MessageCategory.WebRtc, WebRtcMessageIds.StartMirrorReply, new StartMirrorReplyMessageContent{Code = -1, TraceId = message.TraceID}));
                return;
            }
            
            RtcIceServers? iceServers = null;

            // Ice servers are wrapped only when the request supplies them; otherwise null is
            // passed to StartMirror.
            if (message.Body.IceServers != null)
            {
                iceServers = new RtcIceServers
                {
                    IceServers = message.Body.IceServers
                };
            }

            (StartMirrorResult result, string answer) = await MirrorManager.StartMirror(message.Body.Offer, iceServers);
            // Code is 0 on success and -2 for any other StartMirrorResult, with the enum name as
            // Reason and the SDP answer attached.
            client.Send(message.MakeResponse(MessageCategory.WebRtc, WebRtcMessageIds.StartMirrorReply, new StartMirrorReplyMessageContent
            {
                Code = result == StartMirrorResult.Success ? 0 : -2,
                TraceId = message.TraceID,
                Reason = result.ToString(),
                Answer = answer
            }));
            if (result != StartMirrorResult.Success)
            {
                lock (_lock)
                {
                    // If ownership changed during the await, this failed start leaves the new
                    // state alone and does not end the mirror.
                    if (_currentRtcClient != target)
                    {
                        return;
                    }
                    _currentRtcClient = null;
                }
                MirrorManager.EndMirror();
            }
        }

        private void OnReceiveCandidates(ICommunicationClient client, Message<MessageContent<GatherCandidatesMessageContent>, GatherCandidatesMessageContent> message)
        {
            // Candidates from a client that does not own the session are dropped without a reply.
            if (IsCurrentRtcClient(client))
            {
                if (message.Body == null)
                {
                    Log.Warn("[ReceiveCandidates] 收到的参数为空");
                    return;
                }
                MirrorManager.AddCandidates(message.Body);
            }
        }

        private void OnStopMessage(ICommunicationClient client, Message<MessageContent<JObject>, JObject> message)
        {
            if (IsCurrentRtcClient(client))
            {
                lock (_lock)
                {
                    _currentRtcClient = null;
                }
                MirrorManager.EndMirror();
            }
        }

        /// <summary>
        /// Unlike the other paths, this only drops ownership and does not call EndMirror.
        /// </summary>
        private void OnStopMirrorBySelf(object? sender, EventArgs e)
        {
            lock (_lock)
            {
                _currentRtcClient = null;
            }
        }

        private void OnOrientationChanged(ICommunicationClient client, Message<MessageContent<MobileOrientationChangeMessageContent>, MobileOrientationChangeMessageContent> message)
        {
            if (IsCurrentRtcClient(client))
            {
                if (message.Body == null)
                {
                    Log.Warn("[OrientationChanged] 收到的参数为空");
                    return;
                }
                // The raw integer is cast to MirrorOrientation, so wire values map onto the enum's
                // numeric values.
                MirrorManager.ChangeOrientation((MirrorOrientation)message.Body.Orientation);
            }
        }

        /// <summary>
        /// With no owner the right side is null, so an actual client never matches.
        /// </summary>
        private bool IsCurrentRtcClient(ICommunicationClient client)
        {
            return client == _currentRtcClient?.CommunicationClient;
        }
    }
}
