/*
 * Bridges annotation traffic that arrives over the WiiShow communication module into local
 * PhotoShows notifications. The constructor registers six command handlers and five reply handlers
 * with the message dispatcher. Every handler first hands the client and message to
 * ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient and stops when it returns false.
 * Commands that pass are re-packed as Info objects and published by name on the NotifyFromOther
 * channel, carrying the message's TraceID. Replies are passed whole to ReplyToPhotoShowsMessage
 * under a string name. Apart from the notifier captured at construction, the class holds no state.
 */
using Sytazo.Composition;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Sytazo.IxvaVex.Api.Utility;
using WiiShowCommunicationMessageType = Sytazo.IxvaVex.PhotoShowsAssistant.PhotoShowsMessageIDs;

namespace Sytazo.IxvaVex.PhotoShowsAssistant;

/// <summary>
/// Has no callable members; constructing it is what wires up the handlers.
/// </summary>
internal class AnnotationFromMobileRegister
{
    /// <summary>
    /// Resolved in the field initializer, before the constructor body runs, so IPhotoShowsNotify
    /// must already be registered in the container when this class is instantiated. Every command
    /// handler publishes through this one channel.
    /// </summary>
    private readonly INotifyFromOther _notify = Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther;
    internal AnnotationFromMobileRegister()
    {
        var dispatcher = Container.Current.Get<IMessageDispatcher>();
        // StartAnnotating and StopAnnotating are registered with a raw JObject body because their
        // handlers read nothing from it but the TraceID.
        dispatcher.RegisterMessageType<JObject>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.StartAnnotating, OnStartAnnotating);
        dispatcher.RegisterMessageType<JObject>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.StopAnnotating, OnStopAnnotating);
        dispatcher.RegisterMessageType<SetAnnotationPenMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.SetAnnotationPen, OnSetAnnotationPen);
        dispatcher.RegisterMessageType<ClearAnnotationsMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.ClearAnnotations, OnClearAnnotations);
        // Only this registration passes the extra true argument. It matches the isCritical flag
        // that AnnotationFromPhotoShowsRegister sets when it sends the same message type out.
        dispatcher.RegisterMessageType<UpdateAnnotationPositionMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.UpdateAnnotationPosition, OnUpdateAnnotationPosition, true);
        dispatcher.RegisterMessageType<UndoRedoAnnotationMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.UndoRedoAnnotation, OnUndoRedoAnnotation);

        // All replies share the ReplyMessage type, so the message ID alone selects the handler.
        // The handlers differ only in the name they pass on.
        dispatcher.RegisterMessageType<ReplyMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.ReplyStartAnnotating, OnReplyStartAnnotating);
        dispatcher.RegisterMessageType<ReplyMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.ReplyStopAnnotating, OnReplyStopAnnotating);
        dispatcher.RegisterMessageType<ReplyMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.ReplySetAnnotationPen, OnReplySetAnnotationPen);
        dispatcher.RegisterMessageType<ReplyMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.ReplyClearAnnotations, OnReplyClearAnnotations);
        dispatcher.RegisterMessageType<ReplyMessage>(CommunicationModule.WiiShow, WiiShowCommunicationMessageType.ReplyUndoRedoAnnotation, OnReplyUndoRedoAnnotation);
    }

    private void OnStartAnnotating(ICommunicationClient communicationClient, Message<MessageContent<JObject>, JObject> message)
    {
        // When the helper's check returns false the handler ends here and nothing is published;
        // the same gate opens every handler in this class.
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        // The notification name is the key that listeners subscribe with, so it has to match their
        // registration string exactly. Nothing from the body is forwarded.
        _notify.Notify("StartAnnotating", new NotifyInfo() { TraceID = message.TraceID });
    }

    private void OnStopAnnotating(ICommunicationClient communicationClient, Message<MessageContent<JObject>, JObject> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        _notify.Notify("StopAnnotating", new NotifyInfo() { TraceID = message.TraceID });
    }

    private void OnSetAnnotationPen(ICommunicationClient communicationClient, Message<MessageContent<SetAnnotationPenMessage>, SetAnnotationPenMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        // A message without a body is dropped silently after the gate, so no SetAnnotationPen
        // notification goes out with default pen values.
        if (message?.Body != null)
        {
            _notify.Notify("SetAnnotationPen", new SetAnnotationPenInfo()
            {
                TraceID = message.TraceID,
                Color = message.Body.Color,
                Width = message.Body.Width,
            });
        }
    }
    private void OnClearAnnotations(ICommunicationClient communicationClient, Message<MessageContent<ClearAnnotationsMessage>, ClearAnnotationsMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        // As with the pen handler, a missing body means no ClearAnnotations notification at all;
        // Action is copied without checking its value.
        if (message?.Body is not null)
        {
            _notify.Notify("ClearAnnotations", new ClearAnnotationsInfo()
            {
                TraceID = message.TraceID,
                Action = message.Body.Action,
            });
        }
    }

    private void OnUpdateAnnotationPosition(ICommunicationClient communicationClient, Message<MessageContent<UpdateAnnotationPositionMessage>, UpdateAnnotationPositionMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        if (message?.Body is not null)
        {
            _notify.Notify("UpdateAnnotationPosition", new UpdateAnnotationPositionInfo()
            {
                TraceID = message.TraceID,
                AnnotationPositions = message.Body.AnnotationPositions == null ? new List<AnnotationPositionInfo>() :
                message.Body.AnnotationPositions.Select(m => new AnnotationPositionInfo()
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
            });
        }
    }

    private void OnUndoRedoAnnotation(ICommunicationClient communicationClient, Message<MessageContent<UndoRedoAnnotationMessage>, UndoRedoAnnotationMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        // Action and Type are passed through unchanged; this handler does not interpret which of
        // undo or redo is meant.
        if (message?.Body is not null)
        {
            _notify.Notify("UndoRedoAnnotation", new UndoRedoAnnotationInfo()
            {
                TraceID = message.TraceID,
                Action = message.Body.Action,
                Type = message.Body.Type,
            });
        }
    }

    private void OnReplyStartAnnotating(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        // This string is the reply's name on the PhotoShows side and is identical to a name
        // registered in AnnotationFromPhotoShowsRegister. The message, including its TraceID, is
        // handed over whole.
        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyStartAnnotating", message);
    }
    private void OnReplyStopAnnotating(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyStopAnnotating", message);
    }
    private void OnReplySetAnnotationPen(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplySetAnnotationPen", message);
    }
    private void OnReplyClearAnnotations(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyClearAnnotations", message);
    }
    private void OnReplyUndoRedoAnnotation(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message) == false) return;
        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyUndoRedoAnnotation", message);
    }
}
