/*
 * Carries a command received for a room to event handlers: the room id, the data as text and as
 * raw bytes, a time and the network source, all fixed at construction.
 */
using Sytazo.InstantMessaging.DataModel;
using System;

namespace Sytazo.InstantMessaging
{
    public class IMRoomCommandEventArgs : EventArgs
    {
        public ulong RoomId { get; }

        /// <summary>
        /// 发送过来的原始数据的字符串表现形式
        /// </summary>
        public string Data { get; }

        /// <summary>
        /// 发送过来的原始数据
        /// </summary>
        public byte[] OriginData { get; }

        /// <summary>
        /// 发送过来的时间
        /// </summary>
        public ulong Time { get; }

        /// <summary>
        /// 网络数据来源
        /// </summary>
        public MessageSources Sources { get; }

        /// <summary>
        /// The byte array is stored by reference rather than copied, and nothing checks that Data
        /// matches OriginData.
        /// </summary>
        public IMRoomCommandEventArgs(ulong roomId, string data, byte[] originData, ulong time, MessageSources sources)
        {
            RoomId = roomId;
            Data = data;
            OriginData = originData;
            Sources = sources;
            Time = time;
        }
    }
}
