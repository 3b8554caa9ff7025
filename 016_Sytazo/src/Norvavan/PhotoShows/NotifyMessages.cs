using System;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 照片浏览向外界发出的消息。
    /// </summary>
    public interface IPhotoShowsNotify
    {
        /// <summary>
        /// Channel for what this module sends to the host, such as "TransformPhotoFromPhotoShows"
        /// and "UpdateAnnotationPosition".
        /// </summary>
        INotifyFromPhotoShows NotifyFromPhotoShows { get; }

        /// <summary>
        /// Channel for messages from the host. Notify ids are plain strings, so both sides must
        /// spell them identically, and handlers must be registered before the host sends.
        /// </summary>
        INotifyFromOther NotifyFromOther { get; }
    }

    /// <summary>
    /// 照片浏览发送给外界的通讯接口
    /// </summary>
    public interface INotifyFromPhotoShows
    {
        /// <summary>
        /// 注册通知
        /// </summary>
        /// <param name="notifyId">通知Id</param>
        /// <param name="handler">处理函数</param>
        void RegisterNotify<T>(string notifyId, Action<T> handler) where T : NotifyInfo;

        /// <summary>
        /// 取消通知
        /// </summary>
        /// <param name="notifyId">通知Id</param>
        /// <param name="handler">处理函数</param>
        void UnregisterNotify<T>(string notifyId, Action<T> handler) where T : NotifyInfo;

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <typeparam name="T">通知信息类型</typeparam>
        /// <param name="notifyId">通知ID</param>
        /// <param name="notifyInfo">通知信息</param>
        void Notify<T>(string notifyId, T notifyInfo) where T : NotifyInfo;
    }

    /// <summary>
    /// 照片浏览收到外界的通讯接口
    /// </summary>
    /// <remarks>
    /// 请先注册监听再发消息，否则可能会出现消息还未注册前就已经发送的情况。
    /// </remarks>
    public interface INotifyFromOther
    {
        /// <summary>
        /// 注册通知
        /// </summary>
        /// <param name="notifyId">通知Id</param>
        /// <param name="handler">处理函数</param>
        void RegisterNotify<T>(string notifyId, Action<T> handler) where T : NotifyInfo;

        /// <summary>
        /// 取消通知
        /// </summary>
        /// <param name="notifyId">通知Id</param>
        /// <param name="handler">处理函数</param>
        void UnregisterNotify<T>(string notifyId, Action<T> handler) where T : NotifyInfo;

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <typeparam name="T">通知信息类型</typeparam>
        /// <param name="notifyId">通知ID</param>
        /// <param name="notifyInfo">通知信息</param>
        void Notify<T>(string notifyId, T notifyInfo) where T : NotifyInfo;
    }
}
