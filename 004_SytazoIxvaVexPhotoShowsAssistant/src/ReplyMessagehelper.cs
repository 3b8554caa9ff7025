using Sytazo.Composition;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;

namespace Sytazo.IxvaVex.PhotoShowsAssistant;

/// <summary>
/// Replies between the locked phone and the slideshow.
/// </summary>
internal static class ReplyMessagehelper
{
    /// <summary>
    /// False when the sender is not the locked client; that phone then gets a 101 reply.
    /// </summary>
    internal static bool JudgeAndSendMessasgeWithNotCurrentClient(ICommunicationClient communicationClient, Message message)
    {
        if (CurrentClientHelper.CurrentCommunicationClient == communicationClient)
        {
            return true;
        }

        communicationClient.Send(message.MakeResponse(MessageTypeGroup.PhotoShows, PhotoShowsMessageIDs.ReplyNotCurrentClient, new ReplyMessage
        {
            Code = -1,
            Reason = "Not current client",
        }));
        return false;
    }

    /// <summary>
    /// Hands a phone's reply to the slideshow under the given notification name.
    /// </summary>
    internal static void ReplyToPhotoShowsMessage(string notifyId, Message<MessageContent<ReplyMessage>, ReplyMessage> message)
    {
        Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther.Notify(notifyId, new ReplyInfo
        {
            TraceID = message.TraceID,
            Code = message.Body.Code,
            Reason = message.Body.Reason,
        });
    }

    /// <summary>
    /// Sends the slideshow's reply to the locked phone, with the trace id of the request.
    /// </summary>
    internal static void ReplyToMoblieMessage(int contentId, ReplyInfo info)
    {
        var client = CurrentClientHelper.CurrentCommunicationClient;
        if (client is null)
        {
            return;
        }

        client.Send(new Message { TraceID = info.TraceID }.MakeResponse(MessageTypeGroup.PhotoShows, contentId, new ReplyMessage
        {
            Code = info.Code,
            Reason = info.Reason,
        }));
    }
}
