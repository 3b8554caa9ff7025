namespace Sytazo.IxvaVex.PhotoShowsAssistant
{
    /// <summary>
    /// Message codes are grouped by range: 1xx are general replies, 3xx version exchange, 4xx
    /// annotation, and 5xx slideshow control. Within 5xx, requests from the phone are usually
    /// answered by the next number from the PC; for example, 511 is answered by 512.
    /// </summary>
    class PhotoShowsMessageIDs
    {
        /// <summary>
        /// 手机端请求版本
        /// </summary>
        public const int RequestVersionMessage = 301;
        /// <summary>
        /// 电脑端回复版本
        /// </summary>
        public const int ReplyVersionMessage = 302;





        // ===============================通用===============================
        /// <summary>
        /// 回复消息——非当前锁定用户
        /// </summary>
        public const int ReplyNotCurrentClient = 101;

        // ===============================批注===============================
        /// <summary>
        /// 电脑端批注开始
        /// </summary>
        public const int StartAnnotating = 401;
        /// <summary>
        /// 电脑端批注结束
        /// </summary>
        public const int StopAnnotating = 402;
        /// <summary>
        /// 电脑端批注画笔设置
        /// </summary>
        public const int SetAnnotationPen = 403;
        /// <summary>
        /// 电脑端批注清除
        /// </summary>
        public const int ClearAnnotations = 404;
        /// <summary>
        /// 电脑端批注更新批注笔画点
        /// </summary>
        public const int UpdateAnnotationPosition = 406;
        /// <summary>
        /// 电脑端批注撤回重做
        /// </summary>
        public const int UndoRedoAnnotation = 407;
        /// <summary>
        /// 电脑端批注回复上面五连批注消息
        /// </summary>
        public const int ReplyStartAnnotating = 441;
        /// <summary>
        /// 电脑端批注回复上面五连批注消息
        /// </summary>
        public const int ReplyStopAnnotating = 442;
        /// <summary>
        /// 电脑端批注回复上面五连批注消息
        /// </summary>
        public const int ReplySetAnnotationPen = 443;
        /// <summary>
        /// 电脑端批注回复上面五连批注消息
        /// </summary>
        public const int ReplyClearAnnotations = 444;
        /// <summary>
        /// 电脑端批注回复上面五连批注消息
        /// </summary>
        public const int ReplyUndoRedoAnnotation = 447;

        // ===============================来自手机的消息===============================
        /// <summary>
        /// 图片上传完成
        /// </summary>
        public const int PhotosUploadCompletedFromMobile = 501;
        /// <summary>
        /// 取消图片上传
        /// </summary>
        public const int PhotosUploadCanceledFromMobile = 502;
        /// <summary>
        /// 手机端启动照片演示
        /// </summary>
        public const int StartupPhotoShowsFromMobile = 503;
        /// <summary>
        /// 电脑端回复手机端启动照片演示的消息
        /// </summary>
        public const int ReplyStartupPhotoShowsFromPc = 504;
        /// <summary>
        /// 手机端退出照片演示
        /// </summary>
        public const int ExitPhotoShowsFromMobile = 505;
        /// <summary>
        /// 电脑端回复手机端退出照片演示的消息
        /// </summary>
        public const int ReplyExitPhotoShowsFromPc = 506;
        /// <summary>
        /// 电脑端退出照片演示
        /// </summary>
        public const int ExitPhotoShowsFromPc = 508;
        /// <summary>
        /// 手机端回复电脑端退出照片演示的消息
        /// </summary>
        public const int ReplyExitPhotoShowsFromMobile = 509;
        /// <summary>
        /// 手机端放大照片
        /// </summary>
        public const int EnlargePhotoFromMobile = 511;
        /// <summary>
        /// 电脑端回复手机端放大照片的消息
        /// </summary>
        public const int ReplyEnlargePhotoFromPc = 512;
        /// <summary>
        /// 电脑端放大照片
        /// </summary>
        public const int EnlargePhotoFromPc = 514;
        /// <summary>
        /// 手机端回复电脑端放大照片的消息
        /// </summary>
        public const int ReplyEnlargePhotoFromMobile = 515;
        /// <summary>
        /// 手机端退出放大照片
        /// </summary>
        public const int ExitEnlargePhotoFromMobile = 517;
        /// <summary>
        /// 电脑端回复手机端退出放大照片的消息
        /// </summary>
        public const int ReplyExitEnlargePhotoFromPc = 518;
        /// <summary>
        /// 电脑端退出放大照片
        /// </summary>
        public const int ExitEnlargePhotoFromPc = 520;
        /// <summary>
        /// 手机端回复电脑端退出放大照片的消息
        /// </summary>
        public const int ReplyExitEnlargePhotoFromMobile = 521;

        // @id:业务流程-照片演示-更新奖章显示和数量
        /// <summary>
        /// 手机端颁发奖章请求
        /// </summary>
        public const int AwardedMedalFromMobile = 523;
        /// <summary>
        /// 电脑端回复手机端颁发消息
        /// </summary>
        public const int ReplyAwardedMedalFromPc = 524;

        /// <summary>
        /// 手机端图片变换请求
        /// </summary>
        public const int TransformPhotoFromMobile = 527;
        /// <summary>
        /// 电脑端图片变换
        /// </summary>
        public const int TransformPhotoFromPc = 530;

        /// <summary>
        /// 手机端改变照片演示窗口状态
        /// </summary>
        public const int ChangePhotoShowsStateFromMobile = 533;

        /// <summary>
        /// 电脑端回复手机端改变照片演示窗口状态
        /// </summary>
        public const int ReplyChangePhotoShowsStateFromPc = 534;

        /// <summary>
        /// 电脑端改变照片演示窗口状态
        /// </summary>
        public const int ChangePhotoShowsStateFromPc = 536;

        /// <summary>
        /// 手机端回复电脑端改变照片演示窗口状态
        /// </summary>
        public const int ReplyChangePhotoShowsStateFromMobile = 537;

        /// <summary>
        /// 手机端同步照片演示状态
        /// </summary>
        public const int SyncStateFromMobile = 561;

        /// <summary>
        /// 电脑端回复手机端同步照片演示状态
        /// </summary>
        public const int ReplySyncStateFromPc = 562;
    }
}
