using Sytazo.InstantMessaging;
using Sytazo.InstantMessaging.DataModel;
using Sytazo.IxvaVex.Api;

using System;

namespace Sytazo.IxvaVex.Communication.IM
{
    /// <summary>
    /// 程序的即时通讯连接。<see cref="ImService"/> 同一时间只能存在一个实例，所以进程内只用 <see cref="Instance"/>。
    /// </summary>
    public sealed class InstantMessagingProvider : IInstantMessageProvider, IDisposable
    {
        private static readonly Lazy<InstantMessagingProvider> _instance = new(() => new InstantMessagingProvider());

        public static InstantMessagingProvider Instance => _instance.Value;

        internal InstantMessagingProvider()
        {
            ImService = new ImService();
        }

        internal ImService ImService { get; }

        /// <summary>
        /// 登录即时通讯所用的用户ID；尚未开始连接时为 null。
        /// </summary>
        public string? CurrentUserId { get; private set; }

        /// <summary>
        /// 以 <paramref name="uid"/> 开始连接即时通讯。返回 true 只表示已开始连接，连上时 <see cref="ImService"/> 触发 Connected。
        /// </summary>
        public bool InitializeConnect(string uid)
        {
            var configuration = SIA.AppConfigurator.Of<IMConfiguration>();
            var started = ImService.StartConnect(new ConnectInfo
            {
                ImHost = configuration.ImHost,
                AppId = configuration.AppId,
                AppCode = configuration.AppCode,
                UserId = uid,
                Token = configuration.Token,
                DeviceMac = string.Empty,
            });
            if (started)
            {
                CurrentUserId = uid;
            }
            return started;
        }

        public void Dispose()
        {
            ImService.Dispose();
        }
    }
}
