using System.Linq;
using Sytazo.Composition;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Newtonsoft.Json.Linq;

namespace Sytazo.IxvaVex.PhotoShowsAssistant;

/// <summary>
/// Mirror of <see cref="PhotoShowsFromMobileRegister"/>: the slideshow's notifications and replies
/// go to the locked phone as PhotoShows-group messages.
/// </summary>
internal class PhotoShowsFromPhotoShowsRegister
{
    private readonly INotifyFromPhotoShows _notify = Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows;

    internal PhotoShowsFromPhotoShowsRegister()
    {
        _notify.RegisterNotify<ReplyInfo>(PhotoShowsNotifyId.ReplyStartupPhotoShowsFromPhotoShows, info => ReplyMessagehelper.ReplyToMoblieMessage(PhotoShowsMessageIDs.ReplyStartupPhotoShowsFromPc, info));
        _notify.RegisterNotify<ReplyInfo>(PhotoShowsNotifyId.ReplyExitPhotoShowsFromPhotoShows, info => ReplyMessagehelper.ReplyToMoblieMessage(PhotoShowsMessageIDs.ReplyExitPhotoShowsFromPc, info));
        _notify.RegisterNotify<ReplyInfo>(PhotoShowsNotifyId.ReplyEnlargePhotoFromPhotoShows, info => ReplyMessagehelper.ReplyToMoblieMessage(PhotoShowsMessageIDs.ReplyEnlargePhotoFromPc, info));
        _notify.RegisterNotify<ReplyInfo>(PhotoShowsNotifyId.ReplyExitEnlargePhotoFromPhotoShows, info => ReplyMessagehelper.ReplyToMoblieMessage(PhotoShowsMessageIDs.ReplyExitEnlargePhotoFromPc, info));
        _notify.RegisterNotify<ReplyInfo>(PhotoShowsNotifyId.ReplyAwardedMedalFromPhotoShows, info => ReplyMessagehelper.ReplyToMoblieMessage(PhotoShowsMessageIDs.ReplyAwardedMedalFromPc, info));
        _notify.RegisterNotify<ReplyInfo>(PhotoShowsNotifyId.ReplyChangePhotoShowsStateFromPhotoShows, info => ReplyMessagehelper.ReplyToMoblieMessage(PhotoShowsMessageIDs.ReplyChangePhotoShowsStateFromPc, info));
        _notify.RegisterNotify<ReplySyncStateInfo>(PhotoShowsNotifyId.ReplySyncStateFromPhotoShows, OnReplySyncState);

        _notify.RegisterNotify<NotifyInfo>(PhotoShowsNotifyId.ExitPhotoShowsFromPhotoShows, info => Send(PhotoShowsMessageIDs.ExitPhotoShowsFromPc, new JObject()));
        _notify.RegisterNotify<EnlargePhotoInfo>(PhotoShowsNotifyId.EnlargePhotoFromPhotoShows, info => Send(PhotoShowsMessageIDs.EnlargePhotoFromPc, new EnlargePhotoMessage { Id = info.Id }));
        _notify.RegisterNotify<NotifyInfo>(PhotoShowsNotifyId.ExitEnlargePhotoFromPhotoShows, info => Send(PhotoShowsMessageIDs.ExitEnlargePhotoFromPc, new JObject()));
        _notify.RegisterNotify<TransformPhotoInfo>(PhotoShowsNotifyId.TransformPhotoFromPhotoShows, info => Send(PhotoShowsMessageIDs.TransformPhotoFromPc, new TransformPhotoMessage
        {
            Id = info.Id,
            Rotation = info.Rotation,
            Transform = info.Transform,
        }));
        _notify.RegisterNotify<ChangePhotoShowsStateInfo>(PhotoShowsNotifyId.ChangePhotoShowsStateFromPhotoShows, info => Send(PhotoShowsMessageIDs.ChangePhotoShowsStateFromPc, new ChangePhotoShowsStateMessage
        {
            WindowState = info.WindowState,
        }));
    }

    private static void Send<T>(int contentId, T body)
    {
        CurrentClientHelper.CurrentCommunicationClient?.Send(MessageTypeGroup.PhotoShows, contentId, body);
    }

    private static void OnReplySyncState(ReplySyncStateInfo info)
    {
        CurrentClientHelper.CurrentCommunicationClient?.Send(new Message { TraceID = info.TraceID }.MakeResponse(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ReplySyncStateFromPc, new ReplySyncStateMessage
        {
            IsExit = info.IsExit,
            WindowState = info.WindowState,
            Id = info.Id,
            Transform = info.Transform,
            PhotoStates = info.PhotoStates?.Select(x => new PhotoState { Id = x.Id, Rotation = x.Rotation }).ToList(),
            AnnotationStates = info.AnnotationStates == null ? null : new AnnotationState
            {
                State = (BoardStateNames)info.AnnotationStates.State,
                Color = info.AnnotationStates.Color,
                Width = info.AnnotationStates.Width,
            },
        }));
    }
}
