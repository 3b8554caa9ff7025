/*
 * Wraps the SDK behind the static IMWrapper class in a service that allows only one live instance
 * at a time. The constructor hands a set of delegates to IMWrapper as callbacks. The StartConnect
 * overloads validate their input, serialize an auth object to JSON and call IMWrapper.InitIM; on
 * success they record the app id and user id, which the single-command senders use as defaults.
 * The callbacks then set IsConnected and turn SDK traffic into .NET events or per-type notify
 * handlers. Async single commands are matched to their SDK callback by sequence number through two
 * dictionaries under one lock, and Dispose closes the link, clears the handlers, frees SDK
 * resources and gives the instance slot back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.ComponentModel;
using Sytazo.InstantMessaging.DataModel;
using Sytazo.InstantMessaging.MessageNotification;
using Sytazo.IO;
using Newtonsoft.Json;

#pragma warning disable 618
namespace Sytazo.InstantMessaging
{
    public sealed class ImService : IImService, IDisposable
    {
        /// <summary>
        /// Number of instances that hold the single SDK session. The constructor increments it and
        /// rolls back on refusal; Dispose decrements it once per instance.
        /// </summary>
        private static volatile int _instanceCount;

        /// <summary>
        /// Set only by the obsolete three-argument constructor and read only by the obsolete
        /// StartConnect(userId, token). After the parameterless constructor these stay null, so
        /// that overload fails in CheckConnectInfo with ArgumentNullException for ImHost.
        /// </summary>
        [Obsolete("仅供兼容，请直接使用局部变量而不是字段。")]
        private readonly string _appId;
        [Obsolete("仅供兼容，请直接使用局部变量而不是字段。")]
        private readonly string _appCode;
        [Obsolete("仅供兼容，请直接使用局部变量而不是字段。")]
        private readonly string _imHost;

        /// <summary>
        /// Assigned only by OnInit after a successful InitIM and never cleared afterwards, so the
        /// value survives CloseConnect. SendSingleCommand without an explicit app id requires it.
        /// </summary>
        private string? _currentAppId;
        /// <summary>
        /// Default recipient when a single command is sent with no toUids, and the user queried by
        /// GetImLoginPlatform; set together with _currentAppId.
        /// </summary>
        private string? _currentUserId;

        private string? _registerMac;

        // 为了防止回调指针被GC，这里需要在一个字段里保存一份
        private readonly ConnectCallBackWrapper _connectCallBack;
        private readonly DisconnectCallBackWrapper _disconnectCallBack;
        private readonly LogCallBackWrapper _logCallBack;
        private readonly IMNotifyCallBackWrapper _iMNotifyCallBack;
        private readonly IMMessageCallBackWrapper _iMMessageCallBack;
        private readonly RecvIMSingleCommandCallBackWrapper _recvIMSingleCommandCallBack;
        private readonly SendIMSingleCommandCallbackWrapper _singleCommandAsyncCallBack;
        private readonly RecvIMRoomCommandCallBackWrapper _recvIMRoomCommandCallBack;

        /// <summary>
        /// Set to true only by the SDK connect callback, not by a successful InitIM. StartConnect
        /// can therefore return true while this is still false; CloseConnect and the disconnect
        /// callback set it back to false.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Set at the end of Dispose; after that, StartConnect throws, CloseConnect does nothing
        /// and the callbacks stop raising events.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Raised from OnConnectCallBack on whatever thread IMWrapper uses for its callbacks.
        /// Exceptions thrown by handlers are logged and not rethrown.
        /// </summary>
        public event EventHandler? Connected;

        public event EventHandler? Disconnected;

        /// <summary>
        /// Raised for each incoming single command until the instance is disposed; exceptions from
        /// handlers are swallowed in OnSingleCommandCallBack.
        /// </summary>
        public event EventHandler<IMSingleCommandEventArgs>? SingleCommandReceived;

        public event EventHandler<IMMessageEventArgs>? MessageReceived;

        public event EventHandler<IMRoomCommandEventArgs>? RoomCommandReceived;

        // 此类型必须为线程安全同步的集合类型
        private readonly ConcurrentDictionary<NotifyType, INotifyHandler> _notifyHandlers =
            new();
        /// <summary>
        /// Tasks of async single commands still waiting for their callback, keyed by the sequence
        /// number that IMWrapper.SendSingleCommandAsync returned. This dictionary is also the lock
        /// object that pairs sends with callbacks.
        /// </summary>
        private readonly ConcurrentDictionary<long, TaskCompletionSource<SingleCmdRspWrapper>>
            _asyncSingleCommandTaskCache = new();
        /// <summary>
        /// Responses of async single commands whose callback came before the send returned.
        /// </summary>
        private readonly ConcurrentDictionary<long, SingleCmdRspWrapper> _earlySingleCommandResponses = new();

        /// <summary>
        /// Threshold for OnLogCallBack and the level pushed to IMWrapper; SetLogSeverity changes
        /// both.
        /// </summary>
        private int _severity = (int)IMSdkLogSeverity.Info;

        /// <summary>
        /// 创建 <see cref="ImService"/> 的新实例。<br />
        /// 请注意，在同一时间，请确保最多只存在一个此类型的实例。<br />
        /// 如果你需要切换账号连接到其他 App 或创建其他特性的连接，请先释放之前的  <see cref="ImService"/><br />
        /// 否则此构造函数将抛出异常。<br />
        /// </summary>
        /// <exception cref="InvalidOperationException">已经存在一个尚未释放的 ImService 的实例。</exception>
        public ImService()
        {
            // Increment first and check afterwards, so two threads constructing at once cannot
            // both get in. From 0, the first gets 1 and continues; the second gets 2, undoes its
            // increment back to 1 and throws.
            if (Interlocked.Increment(ref _instanceCount) > 1)
            {
                // Gives back the slot this refused constructor just took, so the live instance
                // still holds the count at 1.
                Interlocked.Decrement(ref _instanceCount);
                // The refused object holds no session: its finalizer must not tear down the live one's.
                GC.SuppressFinalize(this);
                throw new InvalidOperationException(
                    "在上一个 IMService 释放资源之前，不能创建新的 IMService 的实例。请确保同一时间只存在一个 IMService 的实例，尤其检查是否因为线程不安全问题意外创建了多个。");
            }

            // Each delegate is kept in a readonly field before it is registered, so it lives as
            // long as this instance and is not collected while IMWrapper still holds it.
            _connectCallBack = OnConnectCallBack;
            _disconnectCallBack = OnDisconnectCallBack;
            _logCallBack = OnLogCallBack;
            _iMNotifyCallBack = OnNotifyCallBack;
            _iMMessageCallBack = OnMessageCallBack;
            _recvIMSingleCommandCallBack = OnSingleCommandCallBack;
            _singleCommandAsyncCallBack = OnSingleCommandAsyncCallBack;
            _recvIMRoomCommandCallBack = OnRecvImRoomCommandCallBack;

            //设置日志
            IMWrapper.SetIMLogLevel(_severity);
            //设置功能和模式
            IMWrapper.SetFeatureAndMode(IMFeatureWrapper.CLOUDCONTROL, IMSdkMode.CLOUDCONTROL);

            //注册回调
            IMWrapper.SetIMConnectCallBack(_connectCallBack);
            // All eight callbacks are registered once per instance. Nothing in this class
            // unregisters them; Dispose relies on IMWrapper.FreeResource.
            IMWrapper.SetIMDisconnectCallBack(_disconnectCallBack);
            IMWrapper.SetIMLogCallBack(_logCallBack);
            IMWrapper.SetIMNotifyCallBack(_iMNotifyCallBack);
            IMWrapper.SetIMMessageCallBack(_iMMessageCallBack);
            IMWrapper.SetRecvIMSingleCommandCallBack(_recvIMSingleCommandCallBack);
            IMWrapper.SetIMSingleCommandAsyncCallBack(_singleCommandAsyncCallBack);
            IMWrapper.SetRecvIMRoomCommandCallBack(_recvIMRoomCommandCallBack);
        }

        /// <summary>
        /// 创建 <see cref="ImService"/> 的新实例。<br />
        /// 请注意，在同一时间，请确保最多只存在一个此类型的实例。<br />
        /// 如果你需要切换账号连接到其他 App 或创建其他特性的连接，请先释放之前的  <see cref="ImService"/><br />
        /// 否则此构造函数将抛出异常。<br /><br />
        /// 在这里传入的参数已经不再有效。
        /// </summary>
        /// <param name="imHost">已经不再被使用。</param>
        /// <param name="appId">已经不再被使用。</param>
        /// <param name="appCode">已经不再被使用。</param>
        /// <exception cref="InvalidOperationException">已经存在一个尚未释放的 ImService 的实例。</exception>
        [Obsolete("请不要传入任何参数，因为这里传入的参数在后续连接时无法被更改。所有参数请改到 StartConnect 方法中。")]
        public ImService(string imHost, string appId, string appCode)
            : this()
        {
            // Kept only for the obsolete StartConnect(userId, token); the connect paths that take
            // a ConnectInfo ignore these fields.
            _imHost = imHost;
            _appId = appId;
            _appCode = appCode;
        }

        /// <inheritdoc />
        public bool StartConnect(ConnectInfo info, Extras extras)
        {
            // Argument checks run before the disposed and connected checks, so a null field throws
            // ArgumentNullException even on a disposed instance.
            CheckConnectInfo(info);
            extras = extras ?? throw new ArgumentNullException(nameof(extras));

            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(ImService));
            }

            // A second call while connected returns false instead of throwing. Because IsConnected
            // waits for the connect callback, a repeat call between a successful init and that
            // callback passes this check.
            if (IsConnected)
            {
                Log.Info("[IM] IM已连接，请关闭上一个连接后再重新尝试！");
                return false;
            }

            // Builds the auth JSON and calls InitIM; any exception inside is logged and shows up
            // here only as false.
            return InitializeWrapper(info, extras);
        }

        /// <inheritdoc />
        public bool StartConnect(ConnectInfo info)
        {
            // Same checks as the overload above, except that extras may be null; the Auth object
            // then carries a null Extras.
            CheckConnectInfo(info);

            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(ImService));
            }

            if (IsConnected)
            {
                Log.Info("[IM] IM已连接，请关闭上一个连接后再重新尝试！");
                return false;
            }

            return InitializeWrapper(info, null);
        }

        /// <inheritdoc />
        public bool StartConnectUsingGuestIdentity(string imHost, string appId, string userId, string token)
        {
            // All four values must be non-null; empty strings are not rejected here.
            imHost = imHost ?? throw new ArgumentNullException(nameof(imHost));
            appId = appId ?? throw new ArgumentNullException(nameof(appId));
            userId = userId ?? throw new ArgumentNullException(nameof(userId));
            token = token ?? throw new ArgumentNullException(nameof(token));

            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(ImService));
            }

            if (IsConnected)
            {
                Log.Info("[IM] IM已连接，请关闭上一个连接后再重新尝试！");
                return false;
            }

            return InitializeWrapperUsingGuestIdentity(imHost, appId, userId, token);
        }

        /// <summary>
        /// 已经被废弃。<br />
        /// 请不要传入任何参数，这里面的任何参数已经不再被使用。<br /><br />
        /// 请调用无参构造函数后，调用另一个有参数的 <see cref="StartConnect(Sytazo.InstantMessaging.DataModel.ConnectInfo)"/> 重载进行连接。
        /// </summary>
        [Obsolete("请勿调用此重载，你应该调用无参构造函数后，调用 StartConnect 的另一个更多参数的重载。因为这可以避免连接时忘记更新 AppCode 的问题。")]
        public bool StartConnect(string userId, string token)
        {
            // Fills ConnectInfo from the obsolete fields with an empty DeviceMac, so the device id
            // built later is "_" followed by the user id.
            return StartConnect(new ConnectInfo
            {
                ImHost = _imHost,
                AppId = _appId,
                AppCode = _appCode,
                UserId = userId,
                Token = token,
                DeviceMac = String.Empty
            });
        }

        /// <summary>
        /// Checks only for null, so empty strings pass. A null info throws NullReferenceException
        /// on the first property read, not ArgumentNullException.
        /// </summary>
        private void CheckConnectInfo(ConnectInfo info)
        {
            if (info.ImHost == null)
                throw new ArgumentNullException(nameof(info.ImHost));

            if (info.AppId == null)
                throw new ArgumentNullException(nameof(info.AppId));

            if (info.AppCode == null)
                throw new ArgumentNullException(nameof(info.AppCode));

            if (info.UserId == null)
                throw new ArgumentNullException(nameof(info.UserId));

            if (info.Token == null)
                throw new ArgumentNullException(nameof(info.Token));

            if (info.DeviceMac == null)
                throw new ArgumentNullException(nameof(info.DeviceMac));
        }

        /// <summary>
        /// Normal login path: the user id goes in the fourth argument of IMWrapper.InitIM, empty
        /// strings fill the third and fifth, and the platform is fixed to Windows. The auth JSON
        /// carries the token.
        /// </summary>
        private bool InitIM(string imHost, string appId, string userId, string json)
        {
            try
            {
                bool result = IMWrapper.InitIM(imHost, appId, String.Empty, userId, String.Empty, (int)PlatformType.Windows,
                                               json);
                // Records the app and user ids only when result is true; a failed init keeps the
                // ids from the previous success.
                OnInit(result, appId, userId);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        private bool InitializeWrapper(ConnectInfo info, Extras? extras)
        {
            // DeviceId joins the MAC and the user id with an underscore, so DeviceMac "AA-BB" and
            // UserId "u1" give "AA-BB_u1". The login token also serves as DeviceToken.
            Auth auth = new Auth { User = new User { Token = info.Token, Uid = info.UserId, AppCode = info.AppCode }, Extras = extras, Device = new Device { DeviceId = info.DeviceMac + "_" + info.UserId, DeviceToken = info.Token } };

            return InitIM(info.ImHost, info.AppId, info.UserId, JsonConvert.SerializeObject(auth, Formatting.Indented));
        }

        private bool InitializeWrapperUsingGuestIdentity(string imHost, string appId, string userId,
                                                         string token)
        {
            // For guests the user id appears only as GuestId in the JSON. The token is passed to
            // InitIM directly instead of inside the JSON.
            GuestAuth auth = new GuestAuth { Guest = new Guest { GuestId = userId } };

            return InitIMUsingGuestIdentity(imHost, appId, userId, token,
                                            JsonConvert.SerializeObject(auth, Formatting.Indented));
        }

        private bool InitIMUsingGuestIdentity(string imHost, string appId, string userId, string token,
                                              string json)
        {
            try
            {
                // Unlike InitIM above, the fourth argument is empty and the token goes in the
                // fifth; userId is still recorded through OnInit.
                bool result = IMWrapper.InitIM(imHost, appId, String.Empty, String.Empty, token,
                                               (int)PlatformType.Windows, json);
                OnInit(result, appId, userId);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <inheritdoc />
        public void CloseConnect()
        {
            // Does nothing after disposal, so it is safe to call again from Dispose or the
            // finalizer.
            if (IsDisposed)
            {
                return;
            }

            try
            {
                // The flag is cleared before ExitIM, so it reads false even if ExitIM throws; that
                // exception is only logged.
                IsConnected = false;
                IMWrapper.ExitIM();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <inheritdoc />
        public bool JoinRoom(ulong roomId)
        {
            // Refuses to join before the connect callback has arrived; LeaveRoom makes no such
            // check.
            if (!IsConnected)
            {
                Log.Info("[IM] Unable to join room without server connection!");
                return false;
            }

            try
            {
                using BaseResponseWrapper? response = IMWrapper.JoinIMRoom(roomId, string.Empty);

                // The null-conditional reads let a null response still be logged; the response is
                // disposed by the using declaration when the method returns.
                Log.Info($"[IM] [RoomId]{roomId} [Code]:{response?.Code} [TraceId]:{response?.TraceId} [Message]:{response?.Message}");
                // Success means a non-null response whose Code is 0; any other code is logged
                // above and reported as false.
                return response != null && response.Code == 0;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// No connection check and no try/catch, so exceptions from IMWrapper.QuitIMRoom reach the
        /// caller.
        /// </summary>
        public bool LeaveRoom(ulong roomId)
        {
            using BaseResponseWrapper? response = IMWrapper.QuitIMRoom(roomId);
            Log.Info($"[IM] [RoomId]{roomId} [Code]:{response?.Code} [TraceId]:{response?.TraceId} [Message]:{response?.Message}");
            return response != null && response.Code == 0;
        }

        /// <inheritdoc />
        public SingleCmdRspWrapper SendSingleCommand(string message, List<PlatformType> toPlatforms,
                                                     List<string>? toUids = null)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // The string overloads only encode the text as UTF-8 and delegate to the byte-array
            // overloads; "hi" becomes 2 bytes.
            byte[] data = Encoding.UTF8.GetBytes(message);
            return SendSingleCommand(data, toPlatforms, toUids);
        }

        /// <inheritdoc />
        public Task<SingleCmdRspWrapper> SendSingleCommandAsync(string message, IReadOnlyList<PlatformType> toPlatforms, IReadOnlyList<string>? toUids = null)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            byte[] data = Encoding.UTF8.GetBytes(message);
            return SendSingleCommandAsync(data, toPlatforms, toUids);
        }

        /// <inheritdoc />
        public SingleCmdRspWrapper SendSingleCommand(string message, string toAppId, List<PlatformType> toPlatforms,
                                                     List<string> toUids)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            byte[] data = Encoding.UTF8.GetBytes(message);
            return SendSingleCommand(data, toAppId, toPlatforms, toUids);
        }

        /// <inheritdoc />
        public Task<SingleCmdRspWrapper> SendSingleCommandAsync(string message, string toAppId, IReadOnlyList<PlatformType> toPlatforms, IReadOnlyList<string> toUids)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            byte[] data = Encoding.UTF8.GetBytes(message);
            return SendSingleCommandAsync(data, toAppId, toPlatforms, toUids);
        }

        /// <inheritdoc />
        public SingleCmdRspWrapper SendSingleCommand(byte[] data, List<PlatformType> toPlatforms,
                                                     List<string>? toUids = null)
        {
            // After the argument checks, the target app must be the one of the last successful
            // init, or the initializer throws InvalidOperationException. Platform values are sent
            // as ushort, and a null toUids targets only the current user.
            CheckArgs(data, toPlatforms);

            SingleCmdReqWrapper message = new SingleCmdReqWrapper
            {
                msg = data,
                toAppid = _currentAppId ?? throw new InvalidOperationException($"请先调用 {nameof(StartConnect)} 连接 IM, 并确保连接成功后再调用 {nameof(SendSingleCommand)}"),
                toPlatform = toPlatforms.Select(p => (ushort)p).ToList(),
                toUid = toUids ?? new List<string>() { _currentUserId! },
                ttl = 0
            };

            return IMWrapper.SendSingleCommand(message);
        }

        /// <inheritdoc />
        public Task<SingleCmdRspWrapper> SendSingleCommandAsync(byte[] data, IReadOnlyList<PlatformType> toPlatforms, IReadOnlyList<string>? toUids = null)
        {
            CheckArgs(data, toPlatforms);
            
            // The default recipient list is filled in before the app id check below, so with no
            // prior init the call still fails with InvalidOperationException.
            toUids ??= new List<string>
            {
                _currentUserId!
            };

            // toUid reuses the caller's list when it already is a List<string> and copies it
            // otherwise; ttl is always 0.
            SingleCmdReqWrapper message = new SingleCmdReqWrapper
            {
                msg = data,
                toAppid = _currentAppId ?? throw new InvalidOperationException($"请先调用 {nameof(StartConnect)} 连接 IM, 并确保连接成功后再调用 {nameof(SendSingleCommand)}"),
                toPlatform = toPlatforms.Select(p => (ushort)p).ToList(),
                toUid = toUids as List<string> ?? toUids.ToList(),
                ttl = 0
            };

            // The sequence number is known only after the send returns, while the SDK callback may
            // already have fired on another thread; AddAsyncSingleCommand handles that order.
            var result = IMWrapper.SendSingleCommandAsync(message);

            TaskCompletionSource<SingleCmdRspWrapper> tcs = new();

            // Either completes the task at once with a response that was already stored, or parks
            // the task until OnSingleCommandAsyncCallBack answers it.
            AddAsyncSingleCommand(result.sequenceNumber, tcs);

            // No timeout or cancellation is applied here; the task stays pending until a callback
            // with this sequence number arrives.
            return tcs.Task;
        }

        /// <inheritdoc />
        public SingleCmdRspWrapper SendSingleCommand(byte[] data, string toAppId, List<PlatformType> toPlatforms,
                                                     List<string> toUids)
        {
            // This overload requires an explicit non-empty app id and recipient list and does not
            // depend on a prior successful init.
            CheckArgs(data, toAppId, toPlatforms, toUids);

            SingleCmdReqWrapper message = new SingleCmdReqWrapper
            {
                msg = data,
                toAppid = toAppId,
                toPlatform = toPlatforms.Select(p => (ushort)p).ToList(),
                toUid = toUids ?? new List<string>() { _currentUserId! },
                ttl = 0
            };

            return IMWrapper.SendSingleCommand(message);
        }

        /// <inheritdoc />
        public Task<SingleCmdRspWrapper> SendSingleCommandAsync(byte[] data, string toAppId,
                                                                IReadOnlyList<PlatformType> toPlatforms,
                                                                IReadOnlyList<string> toUids)
        {
            // Same path as the other async overload, but the target app comes from the caller and
            // toUids must not be empty.
            CheckArgs(data, toAppId, toPlatforms, toUids);

            SingleCmdReqWrapper message = new SingleCmdReqWrapper
            {
                msg = data,
                toAppid = toAppId,
                toPlatform = toPlatforms.Select(p => (ushort)p).ToList(),
                toUid = toUids as List<string> ?? toUids.ToList(),
                ttl = 0
            };

            var result = IMWrapper.SendSingleCommandAsync(message);

            TaskCompletionSource<SingleCmdRspWrapper> tcs = new();

            AddAsyncSingleCommand(result.sequenceNumber, tcs);

            return tcs.Task;
        }

        /// <summary>
        /// Runs on the SDK callback for an async single command and completes the matching task
        /// with rsp, whatever the status.
        /// </summary>
        private void OnSingleCommandAsyncCallBack(SingleCmdReqWrapper req, SingleCmdRspWrapper rsp, int status, long sequenceNumber)
        {
            try
            {
                // TryRemove means each source completes at most once and leaves the cache once it
                // is answered. rsp becomes the result whatever the status.
                // A callback that comes before the send has returned keeps its response until
                // AddAsyncSingleCommand takes it.
                TaskCompletionSource<SingleCmdRspWrapper>? tcs;
                // Locking the same object as AddAsyncSingleCommand makes each side's look-up and
                // store atomic, so a callback and a registration for the same sequence number
                // cannot miss each other.
                lock (_asyncSingleCommandTaskCache)
                {
                    if (!_asyncSingleCommandTaskCache.TryRemove(sequenceNumber, out tcs))
                    {
                        // TryAdd keeps the first stored response if the same sequence number comes
                        // back twice before it is claimed.
                        _earlySingleCommandResponses.TryAdd(sequenceNumber, rsp);
                    }
                }

                // SetResult runs outside the lock; with default TaskCompletionSource options
                // continuations may run synchronously here, and they then do not run while holding
                // the lock.
                tcs?.SetResult(rsp);
            }
            catch (Exception ex)
            {
                Log.Error("[IM] OnSingleCommandAsyncCallBack Error", ex);
            }
        }

        /// <summary>
        /// Pairs a task with its sequence number. If send returned 7 and the callback for 7 already
        /// stored a response, the task completes at once; otherwise it waits in the cache for that
        /// callback.
        /// </summary>
        private void AddAsyncSingleCommand(long sequenceNumber, TaskCompletionSource<SingleCmdRspWrapper> tcs)
        {
            lock (_asyncSingleCommandTaskCache)
            {
                if (_earlySingleCommandResponses.TryRemove(sequenceNumber, out var rsp))
                {
                    tcs.SetResult(rsp);
                }
                else
                {
                    _asyncSingleCommandTaskCache.TryAdd(sequenceNumber, tcs);
                }
            }
        }

        /// <inheritdoc />
        public RoomCmdRspWrapper SendRoomCommand(ulong roomId, byte[] data, uint ttl = 0)
        {
            // Only data is checked; roomId, ttl and the connection state are passed to IMWrapper
            // as they are.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            RoomCmdReqWrapper message = new RoomCmdReqWrapper
            {
                roomId = roomId,
                msg = data,
                ttl = ttl
            };

            return IMWrapper.SendRoomCommand(message);
        }

        /// <inheritdoc />
        public SendMessageResponseWrapper SendMessage(IMMessageWrapper content)
        {
            // Pass-through with no argument or connection checks; the same holds for the build,
            // room-message and history calls below.
            return IMWrapper.SendMessage(content);
        }

        /// <inheritdoc />
        public IMMessageWrapper BuildRoomMessage(BaseContentWrapper content, ulong roomId)
        {
            return IMWrapper.BuildIMRoomMessage(content, roomId);
        }

        /// <inheritdoc />
        public SendMessageResponseWrapper SendRoomMessage(BaseContentWrapper content, ulong roomId)
        {
            return IMWrapper.SendRoomMessage(content, roomId);
        }

        /// <inheritdoc />
        public PullHisMessageResponseWrapper PullRoomHistoryMessage(ulong roomId, ulong msgId, int size,
                                                                    HashSet<int>? msgTypes = null)
        {
            // A null type filter is replaced by an empty set before the call.
            msgTypes ??= new HashSet<int>();
            return IMWrapper.PullIMHisRoomMessage(roomId, msgId, size, msgTypes);
        }

        /// <inheritdoc />
        public PullHisMessageResponseWrapper PullRoomRecentHistoryMessage(ulong roomId, int size)
        {
            return IMWrapper.PullIMHisRoomRecentMsg(roomId, size);
        }

        /// <inheritdoc />
        public LoginPlatformResponseWrapper GetImLoginPlatform()
        {
            // The user id survives CloseConnect, so this check requires an earlier successful
            // init, not a live connection.
            if (string.IsNullOrWhiteSpace(_currentUserId))
            {
                throw new InvalidOperationException(
                    $"请先调用 {nameof(StartConnect)} 连接 IM, 并确保连接成功后再调用 {nameof(GetImLoginPlatform)}");
            }

            return IMWrapper.GetIMLoginPlatform(_currentUserId);
        }

        /// <inheritdoc />
        public bool RegisterNotifyCallback(INotifyHandler notifyHandler)
        {
            // One handler per NotifyType: registering a second handler for a type returns false
            // and keeps the first.
            return _notifyHandlers.TryAdd(notifyHandler.NotifyType, notifyHandler);
        }

        /// <inheritdoc />
        public bool UnRegisterNotifyCallback(INotifyHandler notifyHandler)
        {
            // Removes by type, so it removes whichever handler is stored for that NotifyType, even
            // if that is a different object than the one passed.
            return _notifyHandlers.TryRemove(notifyHandler.NotifyType, out _);
        }

        /// <summary>
        /// 已经弃用。移除所有注册的回调。<br />
        /// 一般来说，你需要在连接成功时重新调用回调的注册逻辑。<br />
        /// <br />
        /// 请使用 <see cref="ClearAllCallbacks"/> 替代。
        /// </summary>
        [Obsolete("请使用 ClearAllCallbacks 替代。")]
        public void ClearAllCallback()
        {
            ClearAllCallbacks();
        }

        /// <inheritdoc />
        public void SetLogSeverity(int severity)
        {
            // The value both filters forwarded log lines in OnLogCallBack and sets the level
            // inside IMWrapper.
            _severity = severity;
            IMWrapper.SetIMLogLevel(severity);
        }

        /// <inheritdoc />
        public void SetDefaultDns(string tag, string host, string ip)
        {
            // The error code is only logged; callers get no indication of failure.
            var errorCode = IMWrapper.SetDefaultDns(tag, host, ip);
            Log.Info($"[IM] {nameof(SetDefaultDns)} {tag} {host} {ip} code: {errorCode}");
        }

        private void OnInit(bool result, string appId, string userId)
        {
            if (result)
            {
                _currentAppId = appId;
                _currentUserId = userId;

                Log.Info("[IM] 初始化连接成功");
            }
            else
            {
                Log.Info("[IM] 初始化连接失败");
            }
        }

        private void OnConnectCallBack(string cid, string token)
        {
            // The flag is set even after disposal; only the event is skipped then.
            IsConnected = true;
            Log.Info("[IM] 已连接 [cid]:" + cid);
            if (!IsDisposed)
            {
                try
                {
                    Connected?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.Error("[IM] OnConnectCallBack", ex);
                }
            }
        }

        private void OnDisconnectCallBack(int code, string message)
        {
            IsConnected = false;
            Log.Info($"[IM] 已断开连接 [Code]:{code} [Message]:{message}");
            if (!IsDisposed)
            {
                try
                {
                    Disconnected?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.Error("[IM] OnDisconnectCallBack", ex);
                }
            }
        }

        private void OnLogCallBack(string file, int line, string func, int severity, string content)
        {
            // Entries at or above the threshold are kept: with a threshold of 2, severity 1 is
            // dropped and 3 is logged. All kept entries go to Log.Info whatever their severity.
            if (severity >= _severity)
            {
                Log.Info($"[IM] [{severity}] [Content]:{content}  [Func]:{func}({line})");
            }
        }

        private void OnNotifyCallBack(IMNotifyWrapper notify, ContextWrapper context)
        {
            try
            {
                // The raw id is cast without validation; ids outside the five cases below are
                // neither logged nor passed to a handler.
                var notifyType = (NotifyType)notify.NotifyId;
                switch (notifyType)
                {
                    case NotifyType.EnterRoom:
                        Log.Info("[IM]" + notify.NotifyData + " 加入房间");
                        RaiseNotifyEvent(notifyType, notify.NotifyData);
                        break;
                    case NotifyType.LeaveRoom:
                        Log.Info("[IM]" + notify.NotifyData + " 退出房间");
                        RaiseNotifyEvent(notifyType, notify.NotifyData);
                        break;
                    case NotifyType.AccountKick:
                        Log.Info("[IM]" + notify.NotifyData + " 账号被踢");
                        RaiseNotifyEvent(notifyType, notify.NotifyData);
                        break;
                    case NotifyType.Login:
                        Log.Info("[IM]" + notify.NotifyData + " 用户登录");
                        RaiseNotifyEvent(notifyType, notify.NotifyData);
                        break;
                    case NotifyType.Logout:
                        Log.Info("[IM]" + notify.NotifyData + " 用户退出登录");
                        RaiseNotifyEvent(notifyType, notify.NotifyData);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void OnMessageCallBack(IMMessageWrapper message, ContextWrapper context)
        {
            try
            {
                // Text is taken only when msgType and the runtime type of content agree; any other
                // pairing leaves an empty string.
                var text = String.Empty;

                if (message.msgType == MessageType.CUSTOM && message.content is CustomContentWrapper custom)
                {
                    // 自定义消息
                    text = custom.custom;
                }
                else if (message.msgType == MessageType.TEXT && message.content is TextContentWrapper textContent)
                {
                    // 文本消息
                    text = textContent.text;
                }
                else if (message.msgType == MessageType.COMMAND && message.content is CommandContentWrapper command)
                {
                    // 命令消息
                    text = command.command;
                }

                if (!IsDisposed)
                {
                    // message.content.extras is read unconditionally, so a null content ends in
                    // the catch below and no event is raised.
                    MessageReceived?.Invoke(this, new IMMessageEventArgs(message.fromId, message.fromName, message.msgId, text, message.msgType, message.targetType, message.time, message.content.extras));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void OnSingleCommandCallBack(SingleCmdDataWrapper message, ContextWrapper context)
        {
            try
            {
                if (!IsDisposed)
                {
                    // The platform is converted through its string form and the TryParse result is
                    // ignored. A numeric string parses even when it names no defined member, and a
                    // failed parse leaves default(PlatformType).
                    Enum.TryParse(message.fromPlatform.ToString(), out PlatformType platform);
                    SingleCommandReceived?.Invoke(this, new IMSingleCommandEventArgs(message.msg, message.originalData,
                                                                                     new MessageSources(
                                                                                         message.fromAppid,
                                                                                         message.fromUid, platform,
                                                                                         message.msgid)));
                }
            }
            catch
            {
                // ignored 历史遗留问题，这里已经不应该吞异常了。
            }
        }

        private void OnRecvImRoomCommandCallBack(RoomCmdDataWrapper message, ContextWrapper context)
        {
            try
            {
                if (!IsDisposed)
                {
                    // Room commands carry an empty message id in their sources, unlike single
                    // commands, which pass msgid.
                    Enum.TryParse(message.fromPlatform.ToString(), out PlatformType platform);
                    RoomCommandReceived?.Invoke(this, new IMRoomCommandEventArgs(
                                                    message.roomid, message.msg, message.originalData, message.time,
                                                    new MessageSources(message.fromAppid, message.fromUid, platform, "")));
                }
            }
            catch
            {
                // ignored 历史遗留问题，这里已经不应该吞异常了。
            }
        }

        private void RaiseNotifyEvent(NotifyType notifyType, string data)
        {
            // A type with no registered handler is silently ignored.
            _notifyHandlers.TryGetValue(notifyType, out var handler);
            handler?.NotifyCallback(data);
        }

        /// <summary>
        /// disposing is not used: the finalizer and Dispose() run the same steps, including
        /// IMWrapper calls and logging. IsDisposed and the count change only after FreeResource
        /// returns, so if it throws, the instance stays undisposed and keeps its slot.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            CloseConnect();
            Log.Info("[IM] 调用了Dispose()，已尝试断开连接！");

            ClearAllCallbacks();

            IMWrapper.FreeResource();
            Log.Info("[IM] 调用了Dispose()，资源已注销！");

            IsDisposed = true;

            // Each instance decrements once, guarded by IsDisposed; a result below zero means the
            // counter and the instances got out of step.
            if (Interlocked.Decrement(ref _instanceCount) < 0)
            {
                throw new InvalidOperationException(
                    "在释放完资源后，发现仍然存在未释放资源的 ImService 的实例。请确保同一时间只存在一个使用资源的 IMService 的实例，尤其检查是否因为线程不安全问题意外创建了多个。");
            }
        }

        /// <summary>
        /// Frees the SDK session if Dispose was never called; refused constructions are excluded by
        /// the SuppressFinalize in the constructor.
        /// </summary>
        ~ImService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from running the cleanup a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public void ClearAllCallbacks()
        {
            // Clears only the notify handlers; event subscribers and the SDK callback
            // registrations stay in place.
            _notifyHandlers.Clear();
        }

        private void LogAndDebugThrowIf(string message, bool condition = true)
        {
            if (condition && DebuggingProperties.IsDebug)
            {
                Log.Info(message);
                throw new InvalidOperationException("[DEBUG 异常] " + message);
            }
        }

        /// <summary>
        /// Used by the overloads that target the current app: data must be non-null and at least
        /// one platform is required, while an empty recipient list is allowed.
        /// </summary>
        private static void CheckArgs(byte[] data, IReadOnlyList<PlatformType> toPlatforms)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            if (toPlatforms == null || toPlatforms.Count == 0)
                throw new ArgumentException("必须指定接收平台才可以发送单聊信令。", nameof(toPlatforms));
        }

        /// <summary>
        /// Stricter form for an explicit app: empty toAppId throws ArgumentNullException, and
        /// missing platforms or recipients throw InvalidOperationException rather than
        /// ArgumentException.
        /// </summary>
        private static void CheckArgs(byte[] data, string toAppId, IReadOnlyList<PlatformType> toPlatforms,
                                      IReadOnlyList<string> toUids)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            if (string.IsNullOrEmpty(toAppId))
                throw new ArgumentNullException(nameof(toAppId));

            if (toPlatforms == null || toPlatforms.Count == 0)
                throw new InvalidOperationException("platforms 为空，未指定接收平台！无法发送单聊信令！");

            if (toUids == null || toUids.Count == 0)
                throw new InvalidOperationException("toUids 为空，未指定接收用户Id！无法发送单聊信令！");
        }
    }
}
