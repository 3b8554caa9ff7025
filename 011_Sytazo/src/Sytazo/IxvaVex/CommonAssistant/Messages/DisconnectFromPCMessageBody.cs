using Sytazo.IxvaVex.Api;

namespace Sytazo.IxvaVex.CommonAssistant.Messages
{
    /// <summary>
    /// 9008: the PC closes the connection.
    /// </summary>
    public class DisconnectFromPCMessageBody
    {
        public DisconnectReason Reason { get; set; }
    }
}
