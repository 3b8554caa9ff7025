/*
 * Sends reply records for the photo-show and annotation channels through the IPhotoShowsNotify
 * service resolved from the composition container. Each record is keyed by a notify id and carries
 * a trace id, a code and a reason. Both channels send through the same NotifyFromPhotoShows
 * object, and the exception overloads also log the error together with the calling member's name.
 */
using Sytazo.Composition;
using Sytazo.IO;
using System;
using System.Runtime.CompilerServices;

namespace Sytazo.Norvavan.PhotoShows
{
    public class MobileMessageReplyingExtensions
    {
        #region 照片秀的通知通道
        /// <summary>
        /// The defaults report success as code 0 with reason "Ok".
        /// </summary>
        public static void Reply(string notifyId, string traceID, int code = 0, string reason = "Ok")
        {
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify(notifyId, new ReplyInfo
            {
                TraceID = traceID,
                Code = code,
                Reason = reason
            });
        }

        /// <summary>
        /// The reason joins the exception message with its type name, e.g. "Timed out
        /// (TimeoutException)". callerMethodName is filled in automatically from the calling member
        /// when omitted.
        /// </summary>
        public static void Reply(string notifyId, string traceID, int code, Exception exception, [CallerMemberName()] string? callerMethodName = null)
        {
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify(notifyId, new ReplyInfo
            {
                TraceID = traceID,
                Code = code,
                Reason = exception.Message + $" ({exception.GetType().Name})",
            });
            Log.Error($"[PhotoShows] Reply {notifyId} for {callerMethodName}.", exception);
        }
        #endregion
        #region 批注的通知通道
        public static void AnnotationReply(string notifyId, string traceID, int code = 0, string reason = "Ok")
        {
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify(notifyId, new ReplyInfo
            {
                TraceID = traceID,
                Code = code,
                Reason = reason
            });
        }

        public static void AnnotationReply(string notifyId, string traceID, int code, Exception exception, [CallerMemberName()] string? callerMethodName = null)
        {
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify(notifyId, new ReplyInfo
            {
                TraceID = traceID,
                Code = code,
                Reason = exception.Message + $" ({exception.GetType().Name})",
            });
            Log.Error($"[PhotoShows] Reply {notifyId} for {callerMethodName}.", exception);
        }
        #endregion
    }
}
