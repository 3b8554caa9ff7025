using System.Collections.Generic;
using System.Threading.Tasks;
using Sytazo.InstantMessaging.DataModel;
using Sytazo.InstantMessaging.MessageNotification;

namespace Sytazo.InstantMessaging
{
    /// <summary>
    /// Connection to the IM server: connect, rooms, single and room commands, messages and notifications.
    /// </summary>
    public interface IImService
    {
        /// <summary>
        /// Starts connecting as a user, with extra values in the auth. True when the start was
        /// accepted; the connection is up once Connected is raised.
        /// </summary>
        bool StartConnect(ConnectInfo info, Extras extras);

        /// <summary>
        /// Starts connecting as a user. True when the start was accepted; the connection is up once
        /// Connected is raised.
        /// </summary>
        bool StartConnect(ConnectInfo info);

        /// <summary>
        /// Starts connecting as a guest.
        /// </summary>
        bool StartConnectUsingGuestIdentity(string imHost, string appId, string userId, string token);

        /// <summary>
        /// Closes the connection.
        /// </summary>
        void CloseConnect();

        /// <summary>
        /// Joins a room; true on success.
        /// </summary>
        bool JoinRoom(ulong roomId);

        /// <summary>
        /// Sends a command to users of the connected app (default: the current user) on the given platforms.
        /// </summary>
        SingleCmdRspWrapper SendSingleCommand(string message, List<PlatformType> toPlatforms, List<string>? toUids = null);

        /// <summary>
        /// Sends a command to users of the connected app (default: the current user); completes with the server's answer.
        /// </summary>
        Task<SingleCmdRspWrapper> SendSingleCommandAsync(string message, IReadOnlyList<PlatformType> toPlatforms, IReadOnlyList<string>? toUids = null);

        /// <summary>
        /// Sends a command to users of the given app on the given platforms.
        /// </summary>
        SingleCmdRspWrapper SendSingleCommand(string message, string toAppId, List<PlatformType> toPlatforms, List<string> toUids);

        /// <summary>
        /// Sends a command to users of the given app; completes with the server's answer.
        /// </summary>
        Task<SingleCmdRspWrapper> SendSingleCommandAsync(string message, string toAppId, IReadOnlyList<PlatformType> toPlatforms, IReadOnlyList<string> toUids);

        /// <inheritdoc cref="SendSingleCommand(string, List{PlatformType}, List{string}?)"/>
        SingleCmdRspWrapper SendSingleCommand(byte[] data, List<PlatformType> toPlatforms, List<string>? toUids = null);

        /// <inheritdoc cref="SendSingleCommandAsync(string, IReadOnlyList{PlatformType}, IReadOnlyList{string}?)"/>
        Task<SingleCmdRspWrapper> SendSingleCommandAsync(byte[] data, IReadOnlyList<PlatformType> toPlatforms, IReadOnlyList<string>? toUids = null);

        /// <inheritdoc cref="SendSingleCommand(string, string, List{PlatformType}, List{string})"/>
        SingleCmdRspWrapper SendSingleCommand(byte[] data, string toAppId, List<PlatformType> toPlatforms, List<string> toUids);

        /// <inheritdoc cref="SendSingleCommandAsync(string, string, IReadOnlyList{PlatformType}, IReadOnlyList{string})"/>
        Task<SingleCmdRspWrapper> SendSingleCommandAsync(byte[] data, string toAppId, IReadOnlyList<PlatformType> toPlatforms, IReadOnlyList<string> toUids);

        /// <summary>
        /// Sends a command to everyone in a joined room.
        /// </summary>
        RoomCmdRspWrapper SendRoomCommand(ulong roomId, byte[] data, uint ttl = 0);

        /// <summary>
        /// Sends a message.
        /// </summary>
        SendMessageResponseWrapper SendMessage(IMMessageWrapper content);

        /// <summary>
        /// Builds a message to a room, to be sent with <see cref="SendMessage"/>.
        /// </summary>
        IMMessageWrapper BuildRoomMessage(BaseContentWrapper content, ulong roomId);

        /// <summary>
        /// Sends a message to a joined room.
        /// </summary>
        SendMessageResponseWrapper SendRoomMessage(BaseContentWrapper content, ulong roomId);

        /// <summary>
        /// Pulls up to <paramref name="size"/> messages of a room sent before <paramref name="msgId"/>,
        /// of the given types (none: all).
        /// </summary>
        PullHisMessageResponseWrapper PullRoomHistoryMessage(ulong roomId, ulong msgId, int size, HashSet<int>? msgTypes = null);

        /// <summary>
        /// Pulls the latest messages of a room.
        /// </summary>
        PullHisMessageResponseWrapper PullRoomRecentHistoryMessage(ulong roomId, int size);

        /// <summary>
        /// The platforms the current user is signed in on.
        /// </summary>
        LoginPlatformResponseWrapper GetImLoginPlatform();

        /// <summary>
        /// Registers the handler of its notify type; false when that type already has one.
        /// </summary>
        bool RegisterNotifyCallback(INotifyHandler notifyHandler);

        /// <summary>
        /// Removes the handler of the notify type of <paramref name="notifyHandler"/>.
        /// </summary>
        bool UnRegisterNotifyCallback(INotifyHandler notifyHandler);

        /// <summary>
        /// Removes all notify handlers.
        /// </summary>
        void ClearAllCallbacks();

        /// <summary>
        /// Sets the lowest severity of the SDK log entries that are written.
        /// </summary>
        void SetLogSeverity(int severity);

        /// <summary>
        /// Gives the SDK a default address for a host.
        /// </summary>
        void SetDefaultDns(string tag, string host, string ip);
    }
}
