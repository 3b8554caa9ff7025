namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 消息定义的ID常量
    /// </summary>
    public class PhotoShowsNotifyId
    {
        /// <summary>
        /// 开始批注的消息
        /// </summary>
        /// <remarks>
        /// 发送方：批注模块
        /// 接收方：投影显示应用
        /// </remarks>
        public const string StartAnnotating = nameof(StartAnnotating);

        /// <summary>
        /// 停止批注的消息
        /// </summary>
        /// <remarks>
        /// 发送方：批注模块
        /// 接收方：投影显示应用
        /// </remarks>
        public const string StopAnnotating = nameof(StopAnnotating);

        /// <summary>
        /// 设置画笔样式的消息
        /// </summary>
        /// <remarks>
        /// 发送方：批注模块
        /// 接收方：投影显示应用
        /// </remarks>
        public const string SetAnnotationPen = nameof(SetAnnotationPen);

        /// <summary>
        /// 清空所有批注的消息
        /// </summary>
        /// <remarks>
        /// 发送方：批注模块
        /// 接收方：投影显示应用
        /// </remarks>
        public const string ClearAnnotations = nameof(ClearAnnotations);

        /// <summary>
        /// 更新批注相对位置的消息
        /// </summary>
        /// <remarks>
        /// 发送方：批注模块
        /// 接收方：投影显示应用
        /// </remarks>
        public const string UpdateAnnotationPosition = nameof(UpdateAnnotationPosition);

        /// <summary>
        /// Sent both ways. The companion app receives Type 0 for an undo and Type 1 for a redo, and
        /// it can request an undo by ink id or clear-operation id.
        /// </summary>
        public const string UndoRedoAnnotation = nameof(UndoRedoAnnotation);

        public const string ReplyStartAnnotating = nameof(ReplyStartAnnotating);

        public const string ReplyStopAnnotating = nameof(ReplyStopAnnotating);

        public const string ReplySetAnnotationPen = nameof(ReplySetAnnotationPen);

        public const string ReplyClearAnnotations = nameof(ReplyClearAnnotations);

        /// <summary>
        /// The reply to an UndoRedoAnnotation request, with code 0 on success and -1 on failure.
        /// </summary>
        public const string ReplyUndoRedoAnnotation = nameof(ReplyUndoRedoAnnotation);

        /// <summary>
        /// 投影照片上传完成的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string PhotosUploadCompletedFromOther = nameof(PhotosUploadCompletedFromOther);

        /// <summary>
        /// 投影照片上传被取消的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string PhotosUploadCanceledFromOther = nameof(PhotosUploadCanceledFromOther);

        /// <summary>
        /// 启动投影显示的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string StartupPhotoShowsFromOther = nameof(StartupPhotoShowsFromOther);

        /// <summary>
        /// 响应启动投影显示消息的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyStartupPhotoShowsFromPhotoShows = nameof(ReplyStartupPhotoShowsFromPhotoShows);

        /// <summary>
        /// 退出投影显示的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string ExitPhotoShowsFromOther = nameof(ExitPhotoShowsFromOther);

        /// <summary>
        /// 响应退出投影显示消息的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyExitPhotoShowsFromPhotoShows = nameof(ReplyExitPhotoShowsFromPhotoShows);

        /// <summary>
        /// 投影显示应用主动退出使用的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ExitPhotoShowsFromPhotoShows = nameof(ExitPhotoShowsFromPhotoShows);

        /// <summary>
        /// 响应投影显示应用主动退出使用的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyExitPhotoShowsFromOther = nameof(ReplyExitPhotoShowsFromOther);

        /// <summary>
        /// 放大图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string EnlargePhotoFromOther = nameof(EnlargePhotoFromOther);

        /// <summary>
        /// 响应放大图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyEnlargePhotoFromPhotoShows = nameof(ReplyEnlargePhotoFromPhotoShows);

        /// <summary>
        /// 投影显示应用主动放大图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string EnlargePhotoFromPhotoShows = nameof(EnlargePhotoFromPhotoShows);

        /// <summary>
        /// 响应投影显示应用主动放大图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string ReplyEnlargePhotoFromOther = nameof(ReplyEnlargePhotoFromOther);

        /// <summary>
        /// 退出图片放大的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string ExitEnlargePhotoFromOther = nameof(ExitEnlargePhotoFromOther);

        /// <summary>
        /// 响应退出图片放大的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyExitEnlargePhotoFromPhotoShows = nameof(ReplyExitEnlargePhotoFromPhotoShows);

        /// <summary>
        /// 投影显示应用主动退出图片放大的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ExitEnlargePhotoFromPhotoShows = nameof(ExitEnlargePhotoFromPhotoShows);

        /// <summary>
        /// 响应投影显示应用主动退出图片放大的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string ReplyExitEnlargePhotoFromOther = nameof(ReplyExitEnlargePhotoFromOther);

        /// <summary>
        /// 颁发奖章的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string AwardedMedalFromOther = nameof(AwardedMedalFromOther);

        /// <summary>
        /// 响应颁发奖章的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyAwardedMedalFromPhotoShows = nameof(ReplyAwardedMedalFromPhotoShows);

        /// <summary>
        /// 变换图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string TransformPhotoFromOther = nameof(TransformPhotoFromOther);

        /// <summary>
        /// 投影显示应用主动变换图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string TransformPhotoFromPhotoShows = nameof(TransformPhotoFromPhotoShows);

        /// <summary>
        /// 插入图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string InsertPhotoFromOther = nameof(InsertPhotoFromOther);

        /// <summary>
        /// 响应插入图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyInsertPhotoFromPhotoShows = nameof(ReplyInsertPhotoFromPhotoShows);

        /// <summary>
        /// 改变投影显示状态的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string ChangePhotoShowsStateFromOther = nameof(ChangePhotoShowsStateFromOther);

        /// <summary>
        /// 响应改变投影显示状态的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplyChangePhotoShowsStateFromPhotoShows = nameof(ReplyChangePhotoShowsStateFromPhotoShows);

        /// <summary>
        /// 投影显示应用主动变更状态的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ChangePhotoShowsStateFromPhotoShows = nameof(ChangePhotoShowsStateFromPhotoShows);

        /// <summary>
        /// 响应投影显示应用主动变更状态的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string ReplyChangePhotoShowsStateFromOther = nameof(ReplyChangePhotoShowsStateFromOther);

        /// <summary>
        /// 同步状态的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string SyncStateFromOther = nameof(SyncStateFromOther);

        /// <summary>
        /// 响应同步状态的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string ReplySyncStateFromPhotoShows = nameof(ReplySyncStateFromPhotoShows);

        /// <summary>
        /// 正在显示结束的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string DisplayStopping = nameof(DisplayStopping);

        /// <summary>
        /// 已经开始显示的消息
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string DisplayStarted = nameof(DisplayStarted);

        /// <summary>
        /// 正在插入图片的消息
        /// </summary>
        /// <remarks>
        /// 发送方：其它相关应用
        /// 接收方：投影显示应用
        /// </remarks>
        public const string IntertingPhotoDetails = nameof(IntertingPhotoDetails);

        /// <summary>
        /// 用户退出登录
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string UserLogoutBefore = nameof(UserLogoutBefore);

        /// <summary>
        /// 程序关闭退出
        /// </summary>
        /// <remarks>
        /// 发送方：投影显示应用
        /// 接收方：其它相关应用
        /// </remarks>
        public const string AppExit = nameof(AppExit);
    }
}
