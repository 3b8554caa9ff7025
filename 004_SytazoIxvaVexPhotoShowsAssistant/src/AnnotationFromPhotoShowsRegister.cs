/*
 * Carries annotation traffic the other way, turning PhotoShows notifications into WiiShow messages
 * for the current communication client. The constructor subscribes by name on the
 * NotifyFromPhotoShows channel. Command handlers map each Info object to its wire message and send
 * it. Reply handlers pass the info, together with its WiiShow message ID, to ReplyMessagehelper.
 * The names used here are the same strings AnnotationFromMobileRegister publishes, but on a
 * different notify channel.
 */
using Sytazo.Composition;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.IxvaVex.Api.Utility;
using WiiShowCommunicationMessageType = Sytazo.IxvaVex.PhotoShowsAssistant.PhotoShowsMessageIDs;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.IxvaVex.PhotoShowsAssistant;

internal class AnnotationFromPhotoShowsRegister
{
    /// <summary>
    /// Like the inbound register, this resolves IPhotoShowsNotify in the field initializer, so the
    /// container must provide it before construction.
    /// </summary>
    private readonly INotifyFromPhotoShows _notify = Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows;

    internal AnnotationFromPhotoShowsRegister()
    {
        // 从本地通知接收message后，传递至WiiShow通信
        _notify.RegisterNotify<NotifyInfo>("StartAnnotating", OnStartAnnotating);
        _notify.RegisterNotify<NotifyInfo>("StopAnnotating", OnStopAnnotating);
        _notify.RegisterNotify<SetAnnotationPenInfo>("SetAnnotationPen", OnSetAnnotationPen);
        _notify.RegisterNotify<ClearAnnotationsInfo>("ClearAnnotations", OnClearAnnotations);
        _notify.RegisterNotify<UpdateAnnotationPositionInfo>("UpdateAnnotationPosition", OnUpdateAnnotationPosition);
        _notify.RegisterNotify<UndoRedoAnnotationInfo>("UndoRedoAnnotation", OnUndoRedoAnnotation);

        // The reply subscriptions are listed stop-before-start, but registration order has no
        // effect here since each name gets its own handler.
        _notify.RegisterNotify<ReplyInfo>("ReplyStopAnnotating", OnReplyStopAnnotating);
        _notify.RegisterNotify<ReplyInfo>("ReplyStartAnnotating", OnReplyStartAnnotating);
        _notify.RegisterNotify<ReplyInfo>("ReplySetAnnotationPen", OnReplySetAnnotationPen);
        _notify.RegisterNotify<ReplyInfo>("ReplyClearAnnotations", OnReplyClearAnnotations);
        _notify.RegisterNotify<ReplyInfo>("ReplyUndoRedoAnnotation", OnReplyUndoRedoAnnotation);
    }

    private void OnStartAnnotating(NotifyInfo info)
    {
        // When no client is current, the null-conditional call skips the send, so the command is
        // dropped without error or retry. StartAnnotating carries no payload, hence the empty
        // JObject.
        CurrentClientHelper.CurrentCommunicationClient?.Send(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.StartAnnotating, new JObject());
    }
    private void OnStopAnnotating(NotifyInfo info)
    {
        CurrentClientHelper.CurrentCommunicationClient?.Send(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.StopAnnotating, new JObject());
    }
    private void OnSetAnnotationPen(SetAnnotationPenInfo info)
    {
        // info is dereferenced without a null check, so the notifier must deliver a non-null
        // SetAnnotationPenInfo.
        CurrentClientHelper.CurrentCommunicationClient?.Send(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.SetAnnotationPen, new SetAnnotationPenMessage()
        {
            Color = info.Color,
            Width = info.Width,
        });
    }
    private void OnClearAnnotations(ClearAnnotationsInfo info)
    {
        CurrentClientHelper.CurrentCommunicationClient?.Send(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.ClearAnnotations, new ClearAnnotationsMessage()
        {
            Action = info.Action,
        });
    }
    private void OnUpdateAnnotationPosition(UpdateAnnotationPositionInfo info)
    {
        CurrentClientHelper.CurrentCommunicationClient?.Send(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.UpdateAnnotationPosition, new UpdateAnnotationPositionMessage()
        {
            AnnotationPositions = info.AnnotationPositions == null ? new List<AnnotationPosition>() :
                info.AnnotationPositions.Select(m => new AnnotationPosition()
                {
                    Y = m.Y,
                    X = m.X,
                    Type = m.Type,
                    Ink = m.Ink,
                    InkAttributes = m.InkAttributes == null ? null : new()
                    {
                        Color = m.InkAttributes.Color,
                        Width = m.InkAttributes.Width,
                    },
                }).ToList(),
        }, isCritical: true);
    }

    private void OnUndoRedoAnnotation(UndoRedoAnnotationInfo info)
    {
        // Type and Action are copied straight through with no validation, in the reverse order of
        // the inbound handler, which has no effect on the result.
        CurrentClientHelper.CurrentCommunicationClient?.Send(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.UndoRedoAnnotation, new UndoRedoAnnotationMessage()
        {
            Type = info.Type,
            Action = info.Action,
        });
    }

    /// <summary>
    /// Replies go through the helper rather than to the current client directly, so routing the
    /// reply is left to the helper.
    /// </summary>
    private void OnReplyStartAnnotating(ReplyInfo info)
    {
        // Passes the WiiShow message ID rather than a string name, unlike the inbound reply
        // handlers. Each reply handler here differs only in that ID.
        ReplyMessagehelper.ReplyToMoblieMessage(WiiShowCommunicationMessageType.ReplyStartAnnotating, info);
    }
    private void OnReplyStopAnnotating(ReplyInfo info)
    {
        ReplyMessagehelper.ReplyToMoblieMessage(WiiShowCommunicationMessageType.ReplyStopAnnotating, info);
    }
    private void OnReplySetAnnotationPen(ReplyInfo info)
    {
        ReplyMessagehelper.ReplyToMoblieMessage(WiiShowCommunicationMessageType.ReplySetAnnotationPen, info);
    }
    private void OnReplyClearAnnotations(ReplyInfo info)
    {
        ReplyMessagehelper.ReplyToMoblieMessage(WiiShowCommunicationMessageType.ReplyClearAnnotations, info);
    }
    private void OnReplyUndoRedoAnnotation(ReplyInfo info)
    {
        ReplyMessagehelper.ReplyToMoblieMessage(WiiShowCommunicationMessageType.ReplyUndoRedoAnnotation, info);
    }
}
