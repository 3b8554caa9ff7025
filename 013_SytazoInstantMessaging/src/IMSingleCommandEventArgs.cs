/*
 * Carries a command that has no room id to event handlers: the data as text and raw bytes plus its
 * source, all read-only once built.
 */
using Sytazo.InstantMessaging.DataModel;
using System;

namespace Sytazo.InstantMessaging
{
    public class IMSingleCommandEventArgs : EventArgs
    {
        /// <summary>
        /// 发送过来的原始数据的字符串表现形式
        /// </summary>
        public string Data { get; }

        /// <summary>
        /// 发送过来的原始数据
        /// </summary>
        public byte[] OriginData { get; }

        /// <summary>
        /// 网络数据来源
        /// </summary>
        public MessageSources Sources { get; }

        /// <summary>
        /// Internal, so only code in this assembly can create it; the byte array is kept by
        /// reference.
        /// </summary>
        internal IMSingleCommandEventArgs(string data, byte[] originData, MessageSources sources)
        {
            Data = data;
            OriginData = originData;
            Sources = sources;
        }
    }
}
