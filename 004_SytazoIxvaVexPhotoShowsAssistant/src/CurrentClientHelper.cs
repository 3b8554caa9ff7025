using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;

namespace Sytazo.IxvaVex.PhotoShowsAssistant
{
    /// <summary>
    /// 当前照片演示功能锁定的用户帮助类
    /// </summary>
    internal class CurrentClientHelper
    {
        /// <summary>
        /// 当前照片演示功能锁定的用户
        /// </summary>
        public static IClient? CurrentClient { get; private set; }

        /// <summary>
        /// 当前照片演示功能锁定的用户的通讯客户端
        /// </summary>
        public static ICommunicationClient? CurrentCommunicationClient => CurrentClient?.CommunicationClient;

        /// <summary>
        /// Clearing the lock leaves no client, so downloads that read CurrentCommunicationClient
        /// fall through to the BadGateway response until another client is locked.
        /// </summary>
        internal static void UnlockCurrentClient()
        {
            Log.Info("清除当前用户拍照上传的锁定");
            CurrentClient = null;
        }

        internal static void LockCurrentClient(ICommunicationClient communicationClient)
        {
            // A communication client the manager does not know leaves the previous lock in place
            // instead of clearing it.
            var info = Container.Current.Get<IClientManager>().GetByCommunicationClient(communicationClient);
            if (info is null)
            {
                Log.Info($"找不到当前所链接的用户");
            }
            else
            {
                Log.Info($"锁定用户拍照上传:{communicationClient.ClientIdentifier}");
                CurrentClient = info;
            }
        }
    }
}
