// Stand-in for the native IM SDK binding (the static IMWrapper over the SDK's DLL): an in-process loopback with no server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ByteRTCWinCS
{
    /// <summary>
    /// Behaves towards its caller as the SDK does: after InitIM the connect callback comes on another
    /// thread; single commands addressed to the signed-in app, user and platform, room commands and
    /// messages of joined rooms, and every sent message come back through the registered callbacks on
    /// another thread; async single commands get increasing sequence numbers.
    /// </summary>
    public static class IMWrapper
    {
        private const int NotConnected = -1;

        private static readonly object Gate = new object();

        private static ConnectCallBackWrapper _connectCallBack;
        private static DisconnectCallBackWrapper _disconnectCallBack;
        private static IMMessageCallBackWrapper _messageCallBack;
        private static RecvIMSingleCommandCallBackWrapper _recvSingleCommandCallBack;
        private static SendIMSingleCommandCallbackWrapper _singleCommandAsyncCallBack;
        private static RecvIMRoomCommandCallBackWrapper _recvRoomCommandCallBack;

        private static bool _connected;
        private static string _appId;
        private static string _uid;
        private static ushort _platform;
        private static readonly Dictionary<ulong, List<IMMessageWrapper>> Rooms = new Dictionary<ulong, List<IMMessageWrapper>>();
        private static long _sequenceNumber;
        private static long _msgId;

        public static void SetIMLogLevel(int severity)
        {
        }

        public static void SetFeatureAndMode(IMFeatureWrapper feature, IMSdkMode mode)
        {
        }

        public static void SetIMConnectCallBack(ConnectCallBackWrapper callBack) => _connectCallBack = callBack;

        public static void SetIMDisconnectCallBack(DisconnectCallBackWrapper callBack) => _disconnectCallBack = callBack;

        public static void SetIMLogCallBack(LogCallBackWrapper callBack)
        {
        }

        public static void SetIMNotifyCallBack(IMNotifyCallBackWrapper callBack)
        {
        }

        public static void SetIMMessageCallBack(IMMessageCallBackWrapper callBack) => _messageCallBack = callBack;

        public static void SetRecvIMSingleCommandCallBack(RecvIMSingleCommandCallBackWrapper callBack) => _recvSingleCommandCallBack = callBack;

        public static void SetIMSingleCommandAsyncCallBack(SendIMSingleCommandCallbackWrapper callBack) => _singleCommandAsyncCallBack = callBack;

        public static void SetRecvIMRoomCommandCallBack(RecvIMRoomCommandCallBackWrapper callBack) => _recvRoomCommandCallBack = callBack;

        /// <summary>
        /// Accepts any host and app id that are not empty; the connect callback follows on another thread.
        /// </summary>
        public static bool InitIM(string imHost, string appId, string appKey, string uid, string token, int platform, string auth)
        {
            if (string.IsNullOrEmpty(imHost) || string.IsNullOrEmpty(appId))
            {
                return false;
            }

            lock (Gate)
            {
                _connected = true;
                _appId = appId;
                _uid = uid;
                _platform = (ushort)platform;
            }

            var callBack = _connectCallBack;
            var cid = Guid.NewGuid().ToString("N");
            Task.Run(() => callBack?.Invoke(cid, token));
            return true;
        }

        public static void ExitIM()
        {
            lock (Gate)
            {
                if (!_connected)
                {
                    return;
                }

                _connected = false;
                Rooms.Clear();
            }

            _disconnectCallBack?.Invoke(0, "exit");
        }

        public static void FreeResource()
        {
            lock (Gate)
            {
                _connected = false;
                Rooms.Clear();
                _connectCallBack = null;
                _disconnectCallBack = null;
                _messageCallBack = null;
                _recvSingleCommandCallBack = null;
                _singleCommandAsyncCallBack = null;
                _recvRoomCommandCallBack = null;
            }
        }

        public static BaseResponseWrapper JoinIMRoom(ulong roomId, string extra)
        {
            lock (Gate)
            {
                if (!_connected)
                {
                    return new BaseResponseWrapper { Code = NotConnected, TraceId = NewTraceId(), Message = "not connected" };
                }

                if (!Rooms.ContainsKey(roomId))
                {
                    Rooms[roomId] = new List<IMMessageWrapper>();
                }
            }

            return new BaseResponseWrapper { Code = 0, TraceId = NewTraceId(), Message = "ok" };
        }

        public static BaseResponseWrapper QuitIMRoom(ulong roomId)
        {
            lock (Gate)
            {
                if (!_connected || !Rooms.Remove(roomId))
                {
                    return new BaseResponseWrapper { Code = NotConnected, TraceId = NewTraceId(), Message = "not in room" };
                }
            }

            return new BaseResponseWrapper { Code = 0, TraceId = NewTraceId(), Message = "ok" };
        }

        public static SingleCmdRspWrapper SendSingleCommand(SingleCmdReqWrapper req)
        {
            string fromAppId, fromUid;
            ushort fromPlatform;
            bool toSelf;
            lock (Gate)
            {
                if (!_connected)
                {
                    return new SingleCmdRspWrapper { code = NotConnected };
                }

                fromAppId = _appId;
                fromUid = _uid;
                fromPlatform = _platform;
                toSelf = req.toAppid == _appId && req.toUid.Contains(_uid) && req.toPlatform.Contains(_platform);
            }

            var msgid = Interlocked.Increment(ref _msgId).ToString();
            var callBack = _recvSingleCommandCallBack;
            if (toSelf)
            {
                var data = new SingleCmdDataWrapper
                {
                    msg = Encoding.UTF8.GetString(req.msg),
                    originalData = req.msg,
                    fromPlatform = fromPlatform,
                    fromAppid = fromAppId,
                    fromUid = fromUid,
                    msgid = msgid
                };
                Task.Run(() => callBack?.Invoke(data, new ContextWrapper()));
            }

            return new SingleCmdRspWrapper { code = 0, msgid = msgid };
        }

        /// <summary>
        /// The loopback answers as fast as a server can: the async callback, on another thread, has
        /// run before this call returns the sequence number it carries.
        /// </summary>
        public static SingleCmdAsyncRspWrapper SendSingleCommandAsync(SingleCmdReqWrapper req)
        {
            var sequenceNumber = Interlocked.Increment(ref _sequenceNumber);
            var callBack = _singleCommandAsyncCallBack;
            Task.Run(() =>
            {
                var rsp = SendSingleCommand(req);
                callBack?.Invoke(req, rsp, rsp.code, sequenceNumber);
            }).Wait();
            return new SingleCmdAsyncRspWrapper { sequenceNumber = sequenceNumber };
        }

        public static RoomCmdRspWrapper SendRoomCommand(RoomCmdReqWrapper req)
        {
            RoomCmdDataWrapper data;
            lock (Gate)
            {
                if (!_connected || !Rooms.ContainsKey(req.roomId))
                {
                    return new RoomCmdRspWrapper { code = NotConnected };
                }

                data = new RoomCmdDataWrapper
                {
                    roomid = req.roomId,
                    msg = Encoding.UTF8.GetString(req.msg),
                    originalData = req.msg,
                    time = Now(),
                    fromPlatform = _platform,
                    fromAppid = _appId,
                    fromUid = _uid
                };
            }

            var callBack = _recvRoomCommandCallBack;
            Task.Run(() => callBack?.Invoke(data, new ContextWrapper()));
            return new RoomCmdRspWrapper { code = 0 };
        }

        public static SendMessageResponseWrapper SendMessage(IMMessageWrapper message)
        {
            lock (Gate)
            {
                if (!_connected)
                {
                    return new SendMessageResponseWrapper { Code = NotConnected, Message = "not connected" };
                }

                if (message.msgId == 0)
                {
                    message.msgId = (ulong)Interlocked.Increment(ref _msgId);
                    message.time = Now();
                }

                message.fromId ??= _uid;
            }

            Deliver(message);
            return new SendMessageResponseWrapper { Code = 0, TraceId = NewTraceId(), msgId = message.msgId };
        }

        public static IMMessageWrapper BuildIMRoomMessage(BaseContentWrapper content, ulong roomId)
        {
            return new IMMessageWrapper
            {
                msgType = content is TextContentWrapper ? MessageType.TEXT
                          : content is CommandContentWrapper ? MessageType.COMMAND : MessageType.CUSTOM,
                content = content,
                fromId = _uid,
                msgId = (ulong)Interlocked.Increment(ref _msgId),
                targetType = MessageTargetType.ROOM,
                time = Now()
            };
        }

        public static SendMessageResponseWrapper SendRoomMessage(BaseContentWrapper content, ulong roomId)
        {
            var message = BuildIMRoomMessage(content, roomId);
            lock (Gate)
            {
                if (!_connected || !Rooms.TryGetValue(roomId, out var history))
                {
                    return new SendMessageResponseWrapper { Code = NotConnected, Message = "not in room" };
                }

                history.Add(message);
            }

            Deliver(message);
            return new SendMessageResponseWrapper { Code = 0, TraceId = NewTraceId(), msgId = message.msgId };
        }

        /// <summary>
        /// The messages sent to the room before <paramref name="msgId"/> (0: the latest ones), of the
        /// given types (none: all), at most <paramref name="size"/>.
        /// </summary>
        public static PullHisMessageResponseWrapper PullIMHisRoomMessage(ulong roomId, ulong msgId, int size, HashSet<int> msgTypes)
        {
            lock (Gate)
            {
                if (!Rooms.TryGetValue(roomId, out var history))
                {
                    return new PullHisMessageResponseWrapper { Code = NotConnected, Message = "not in room", messages = new List<IMMessageWrapper>() };
                }

                var messages = history.Where(m => (msgId == 0 || m.msgId < msgId)
                                                  && (msgTypes.Count == 0 || msgTypes.Contains((int)m.msgType)))
                                      .TakeLast(size).ToList();
                return new PullHisMessageResponseWrapper { Code = 0, TraceId = NewTraceId(), messages = messages };
            }
        }

        public static PullHisMessageResponseWrapper PullIMHisRoomRecentMsg(ulong roomId, int size)
        {
            return PullIMHisRoomMessage(roomId, 0, size, new HashSet<int>());
        }

        public static LoginPlatformResponseWrapper GetIMLoginPlatform(string uid)
        {
            lock (Gate)
            {
                var platforms = _connected && uid == _uid ? new List<ushort> { _platform } : new List<ushort>();
                return new LoginPlatformResponseWrapper { Code = 0, TraceId = NewTraceId(), platforms = platforms };
            }
        }

        public static int SetDefaultDns(string tag, string host, string ip)
        {
            return 0;
        }

        private static void Deliver(IMMessageWrapper message)
        {
            var callBack = _messageCallBack;
            Task.Run(() => callBack?.Invoke(message, new ContextWrapper()));
        }

        private static ulong Now() => (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private static string NewTraceId() => Guid.NewGuid().ToString("N");
    }
}
