/*
 * Routes photo-show messages from a connected mobile client into the local photo-show notification
 * channel. The constructor registers one handler per message ID with the dispatcher and subscribes
 * to client-removal events. Most handlers follow the same path: pass the current-client check,
 * reject a null message or body, copy the payload into an info object, and call Notify with a
 * fixed event name. The lock held through CurrentClientHelper is the shared state:
 * upload-completed and sync messages lock to the sender, while an upload cancel or removal of the
 * locked client unlocks it. Reply messages go through ReplyMessagehelper instead of Notify, and a
 * version request is answered straight back to its sender.
 */
using System.Linq;
using Sytazo.Composition;
using Sytazo.Core;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Newtonsoft.Json.Linq;

namespace Sytazo.IxvaVex.PhotoShowsAssistant;

internal class PhotoShowsFromMobileRegister
{
    /// <summary>
    /// Protocol version reported to the mobile side; OnReplyVersionMessage sends this value, 1, in
    /// its response.
    /// </summary>
    public const int Protocol = 1;

    /// <summary>
    /// The field initializer runs before the constructor body, so IPhotoShowsNotify must already be
    /// registered in the container when this class is created. Every handler sends through this one
    /// instance.
    /// </summary>
    private INotifyFromOther _notify = Container.Current
        .Get<IPhotoShowsNotify>().NotifyFromOther;

    internal PhotoShowsFromMobileRegister()
    {
        // Each registration pairs the PhotoShows group and a message ID with the body type the
        // handler receives. Messages whose content is not read use JObject.
        IMessageDispatcher messageDispatcher = Container.Current.Get<IMessageDispatcher>();

        // The version request skips the current-client check, so any client can ask for the
        // protocol before it takes control.
        messageDispatcher.RegisterMessageType<JObject>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.RequestVersionMessage, OnReplyVersionMessage);

        messageDispatcher.RegisterMessageType<PhotosUploadCompletedMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.PhotosUploadCompletedFromMobile, OnPhotosUploadCompletedFromMobile);
        messageDispatcher.RegisterMessageType<JObject>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.PhotosUploadCanceledFromMobile, OnPhotosUploadCanceledFromMobile);
        messageDispatcher.RegisterMessageType<StartupPhotoShowsMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.StartupPhotoShowsFromMobile, OnStartupPhotoShowsFromMobile);
        messageDispatcher.RegisterMessageType<JObject>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ExitPhotoShowsFromMobile, OnExitPhotoShowsFromMobile);
        messageDispatcher.RegisterMessageType<ReplyMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ReplyExitPhotoShowsFromMobile, OnReplyExitPhotoShowsFromMobile);

        messageDispatcher.RegisterMessageType<EnlargePhotoMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.EnlargePhotoFromMobile, OnEnlargePhotoFromMobile);
        messageDispatcher.RegisterMessageType<ReplyMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ReplyEnlargePhotoFromMobile, OnReplyEnlargePhotoFromMobile);
        messageDispatcher.RegisterMessageType<JObject>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ExitEnlargePhotoFromMobile, OnExitEnlargePhotoFromMobile);
        messageDispatcher.RegisterMessageType<ReplyMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ReplyExitEnlargePhotoFromMobile, OnReplyExitEnlargePhotoFromMobile);

        messageDispatcher.RegisterMessageType<AwardedMedalMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.AwardedMedalFromMobile, OnAwardedMedalFromMobile);

        messageDispatcher.RegisterMessageType<TransformPhotoMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.TransformPhotoFromMobile, OnTransformPhotoFromMobile);

        messageDispatcher.RegisterMessageType<ChangePhotoShowsStateMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ChangePhotoShowsStateFromMobile, OnChangePhotoShowsStateFromMobile);
        messageDispatcher.RegisterMessageType<ReplyMessage>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ReplyChangePhotoShowsStateFromMobile, OnReplyChangePhotoShowsStateFromMobile);

        messageDispatcher.RegisterMessageType<JObject>(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.SyncStateFromMobile, OnSyncStateFromMobile);

        // This subscription lets the lock be released when the locked client disconnects, even if
        // no cancel message arrives.
        Container.Current.Get<IClientManager>().ClientChanged += ClientManager_ClientChanged;
    }

    private void ClientManager_ClientChanged(object? sender, ClientChangedEventArgs e)
    {
        // The lock is released only when the removed clients include the current one. Removing any
        // other client leaves it untouched.
        if (e.RemovedClients.Any(x => x == CurrentClientHelper.CurrentClient))
        {
            CurrentClientHelper.UnlockCurrentClient();
        }
    }

    /// <summary>
    /// This is one of the two handlers that set the current client. It puts the sender's photo list
    /// into a PhotosUploadCompletedInfo, copying each photo field by field into a PhotoInfo, so the
    /// photo-show side gets its own types and not the mobile message types.
    /// </summary>
    private void OnPhotosUploadCompletedFromMobile(ICommunicationClient communicationClient, Message<MessageContent<PhotosUploadCompletedMessage>, PhotosUploadCompletedMessage> message)
    {
        // A false result from the current-client check ends handling before the lock, so a client
        // rejected here cannot take the lock through this message.
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }
        // The lock is taken before the body check, so a message with a null body still locks its
        // sender even though nothing is notified.
        CurrentClientHelper.LockCurrentClient(communicationClient);
        if (message == null || message.Body == null)
        {
            return;
        }

        //主要判断传入的类型是否与PhotoShows的一致
        _notify.Notify("PhotosUploadCompletedFromOther", new PhotosUploadCompletedInfo
        {
            TraceID = message.TraceID,
            DownloadType = message.Body.DownloadType,
            Photos = message.Body.Photos.Select(m => new PhotoInfo
            {
                DownloadUrl = m.DownloadUrl,
                Extension = m.Extension,
                Id = m.Id,
                PhotoHeight = m.PhotoHeight,
                PhotoWidth = m.PhotoWidth,
            }).ToList()
        });
    }

    /// <summary>
    /// There is no current-client or body check here. The cancel is notified first and the lock is
    /// then released, whichever client sent it.
    /// </summary>
    private void OnPhotosUploadCanceledFromMobile(ICommunicationClient communicationClient, Message<MessageContent<JObject>, JObject> message)
    {
        _notify.Notify("PhotosUploadCanceledFromOther", new NotifyInfo
        {
            TraceID = message.TraceID
        });
        CurrentClientHelper.UnlockCurrentClient();
    }

    /// <summary>
    /// The handler is async void to fit the dispatcher's callback shape. It returns to the
    /// dispatcher at the first await, after the notification has already been sent. Unlike the
    /// upload-completed handler, it does not lock the current client.
    /// </summary>
    private async void OnStartupPhotoShowsFromMobile(ICommunicationClient communicationClient, Message<MessageContent<StartupPhotoShowsMessage>, StartupPhotoShowsMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }
        // Photos is mapped with a null-conditional, so a startup message without a photo list is
        // still notified, with Photos set to null.
        if (message == null || message.Body == null)
        {
            return;
        }

        //主要判断传入的类型是否与PhotoShows的一致
        _notify.Notify("StartupPhotoShowsFromOther", new StartupPhotoShowsInfo
        {
            TraceID = message.TraceID,
            DownloadType = message.Body.DownloadType,
            Photos = message.Body.Photos?.Select(m => new PhotoInfo
            {
                DownloadUrl = m.DownloadUrl,
                Extension = m.Extension,
                Id = m.Id,
                PhotoHeight = m.PhotoHeight,
                PhotoWidth = m.PhotoWidth,
            }).ToList()
        });
        // The connection window is minimized only after the start notification has been sent.
        var connectionWindowManager = Container.Current.Get<IConnectionWindowManager>();
        await connectionWindowManager.MinimizeConnectionWindow();
    }

    /// <summary>
    /// Only the current-client check applies; the body is ignored and just the TraceID is
    /// forwarded.
    /// </summary>
    private void OnExitPhotoShowsFromMobile(ICommunicationClient communicationClient, Message<MessageContent<JObject>, JObject> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }

        _notify.Notify("ExitPhotoShowsFromOther", new NotifyInfo
        {
            TraceID = message.TraceID
        });
    }

    /// <summary>
    /// The whole reply message goes to ReplyMessagehelper with the event name the photo-show side
    /// listens for. The same pattern repeats for the enlarge, exit-enlarge and change-state
    /// replies.
    /// </summary>
    private void OnReplyExitPhotoShowsFromMobile(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }

        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyExitPhotoShowsFromOther", message);
    }

    /// <summary>
    /// Only the photo Id from the body is forwarded. For example, a body with Id 7 becomes an
    /// EnlargePhotoInfo with Id 7 and the same TraceID.
    /// </summary>
    private void OnEnlargePhotoFromMobile(ICommunicationClient communicationClient, Message<MessageContent<EnlargePhotoMessage>, EnlargePhotoMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }
        if (message == null || message.Body == null)
        {
            return;
        }

        //主要判断传入的类型是否与PhotoShows的一致
        _notify.Notify("EnlargePhotoFromOther", new EnlargePhotoInfo
        {
            TraceID = message.TraceID,
            Id = message.Body.Id,
        });
    }

    /// <summary>
    /// Forwards the reply to an enlarge request under ReplyEnlargePhotoFromOther.
    /// </summary>
    private void OnReplyEnlargePhotoFromMobile(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }

        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyEnlargePhotoFromOther", message);
    }

    /// <summary>
    /// Like the exit handler, this ignores the body and forwards only the TraceID.
    /// </summary>
    private void OnExitEnlargePhotoFromMobile(ICommunicationClient communicationClient, Message<MessageContent<JObject>, JObject> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }

        _notify.Notify("ExitEnlargePhotoFromOther", new NotifyInfo
        {
            TraceID = message.TraceID
        });
    }

    /// <summary>
    /// Forwards the reply to an exit-enlarge request under ReplyExitEnlargePhotoFromOther.
    /// </summary>
    private void OnReplyExitEnlargePhotoFromMobile(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }

        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyExitEnlargePhotoFromOther", message);
    }

    /// <summary>
    /// Each medal becomes a MedalInfo that keeps only MedalType, so a body with three medals yields
    /// a list of three MedalInfo entries for the photo Id.
    /// </summary>
    private void OnAwardedMedalFromMobile(ICommunicationClient communicationClient, Message<MessageContent<AwardedMedalMessage>, AwardedMedalMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }
        if (message == null || message.Body == null)
        {
            return;
        }

        //主要判断传入的类型是否与PhotoShows的一致
        _notify.Notify("AwardedMedalFromOther", new AwardedMedalInfo
        {
            TraceID = message.TraceID,
            Id = message.Body.Id,
            Medals = message.Body.Medals.Select(m => new MedalInfo
            {
                MedalType = m.MedalType,
            }).ToList()
        });
    }

    /// <summary>
    /// Id, Rotation and Transform are copied unchanged; any conversion happens on the photo-show
    /// side.
    /// </summary>
    private void OnTransformPhotoFromMobile(ICommunicationClient communicationClient, Message<MessageContent<TransformPhotoMessage>, TransformPhotoMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }
        if (message == null || message.Body == null)
        {
            return;
        }

        //主要判断传入的类型是否与PhotoShows的一致
        _notify.Notify("TransformPhotoFromOther", new TransformPhotoInfo
        {
            TraceID = message.TraceID,
            Id = message.Body.Id,
            Rotation = message.Body.Rotation,
            Transform = message.Body.Transform,
        });
    }

    /// <summary>
    /// Only WindowState is taken from the body and forwarded with the TraceID.
    /// </summary>
    private void OnChangePhotoShowsStateFromMobile(ICommunicationClient communicationClient, Message<MessageContent<ChangePhotoShowsStateMessage>, ChangePhotoShowsStateMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }
        if (message == null || message.Body == null)
        {
            return;
        }

        _notify.Notify("ChangePhotoShowsStateFromOther", new ChangePhotoShowsStateInfo
        {
            TraceID = message.TraceID,
            WindowState = message.Body.WindowState
        });
    }

    /// <summary>
    /// Forwards the reply to a state change under ReplyChangePhotoShowsStateFromOther.
    /// </summary>
    private void OnReplyChangePhotoShowsStateFromMobile(ICommunicationClient communicationClient, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        if (!ReplyMessagehelper.JudgeAndSendMessasgeWithNotCurrentClient(communicationClient, message))
        {
            return;
        }

        ReplyMessagehelper.ReplyToPhotoShowsMessage("ReplyChangePhotoShowsStateFromOther", message);
    }

    /// <summary>
    /// Sync makes no current-client check and locks to the sender before notifying, so any client
    /// that sends a sync becomes the client passed to LockCurrentClient.
    /// </summary>
    private void OnSyncStateFromMobile(ICommunicationClient communicationClient, Message<MessageContent<JObject>, JObject> message)
    {
        CurrentClientHelper.LockCurrentClient(communicationClient);
        _notify.Notify("SyncStateFromOther", new NotifyInfo
        {
            TraceID = message.TraceID
        });
    }

    private void OnReplyVersionMessage(ICommunicationClient communicationClient, Message<MessageContent<JObject>, JObject> message)
    {
        // MakeResponse builds the reply to this request under the ReplyVersionMessage ID. It is
        // sent only to the requesting client, carrying Protocol.
        communicationClient.Send(message.MakeResponse(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ReplyVersionMessage, new PhotoShowsVersionMessage { Protocol = Protocol }));
    }
}
