using Sytazo.IxvaVex.Api;

namespace Sytazo.IxvaVex.CommonAssistant.Messages
{
    public class DisconnectFromPCMessageBody
    {
        public DisconnectReason Reason { get; set; }
    }
}
