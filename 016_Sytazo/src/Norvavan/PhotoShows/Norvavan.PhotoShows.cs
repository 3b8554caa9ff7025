/*
 * Message payload classes used on the PhotoShows notify channels, plus PhotoShowsNotify, which
 * creates one channel object per direction on first use and keeps it.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Norvavan.PhotoShows
{
    public class PhotosUploadCompletedInfo : NotifyInfo
    {
        public int DownloadType { get; set; }

        public IList<PhotoInfo> Photos { get; set; }
    }
    public class ReplyInfo : NotifyInfo
    {
        public int Code { get; set; }

        /// <summary>
        /// Reason defaults to an empty string, not null.
        /// </summary>
        public string Reason { get; set; } = string.Empty;
    }
    public class ReplySyncStateInfo : NotifyInfo
    {
        public bool IsExit { get; set; }

        public WindowState WindowState { get; set; }

        /// <summary>
        /// Id, PhotoStates and AnnotationStates may be null, so receivers must allow for them being
        /// missing.
        /// </summary>
        public string? Id { get; set; }

        /// <summary>
        /// Transform defaults to a nine-element array of zeros rather than null.
        /// </summary>
        public double[] Transform { get; set; } = new double[9];

        public IList<PhotoStateInfo>? PhotoStates { get; set; }

        public AnnotationStateInfo? AnnotationStates { get; set; }
    }
    public class SetAnnotationPenInfo : NotifyInfo
    {
        /// <summary>
        /// 颜色字符串
        /// </summary>
        /// <remarks>
        /// 颜色描述字符串，与 <see cref="System.Windows.Media.Color"/> 的格式一致。
        /// </remarks>
        public string Color { get; set; }

        public int Width { get; set; }
    }
    public class StartupPhotoShowsInfo : NotifyInfo
    {
        public int DownloadType { get; set; }

        /// <summary>
        /// default! only silences the nullable warning, so Photos stays null until it is set.
        /// </summary>
        public IList<PhotoInfo> Photos { get; set; } = default!;
    }

    /// <summary>
    /// 图片基本状态信息
    /// </summary>
    /// <remarks>
    /// 包含下列信息：
    /// * 图片ID
    /// * 图片旋转角度
    /// </remarks>
    public class PhotoStateInfo
    {
        public string Id { get; set; }

        public int Rotation { get; set; }
    }

    public class PhotoShowsNotify : IPhotoShowsNotify
    {
        private INotifyFromPhotoShows _notifyFromPhotoShows;

        /// <summary>
        /// The first read creates the channel, and later reads return that same instance.
        /// NotifyFromOther below works the same way.
        /// </summary>
        public INotifyFromPhotoShows NotifyFromPhotoShows => _notifyFromPhotoShows ?? (_notifyFromPhotoShows = new NotifyFromPhotoShows());

        private INotifyFromOther _notifyFromOther;

        public INotifyFromOther NotifyFromOther => _notifyFromOther ?? (_notifyFromOther = new NotifyFromOther());
    }
}
