namespace Sytazo.IxvaVex.Api.Utility
{
    /// <summary>
    /// Annotation message ids of the photo shows (WiiShow) module.
    /// </summary>
    public static class WiiShowCommunicationMessageType
    {
        public const int StartAnnotating = 401;
        public const int StopAnnotating = 402;
        public const int SetAnnotationPen = 403;
        public const int ClearAnnotations = 404;
        public const int UpdateAnnotationPosition = 406;
        public const int UndoRedoAnnotation = 407;
        public const int ReplyStartAnnotating = 441;
        public const int ReplyStopAnnotating = 442;
        public const int ReplySetAnnotationPen = 443;
        public const int ReplyClearAnnotations = 444;
        public const int ReplyUndoRedoAnnotation = 447;
    }
}
