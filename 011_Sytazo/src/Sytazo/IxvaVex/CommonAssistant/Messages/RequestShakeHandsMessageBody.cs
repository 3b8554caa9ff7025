namespace Sytazo.IxvaVex.CommonAssistant.Messages
{
    public class RequestShakeHandsMessageBody
    {
        public string ClientName { get; set; } = "";

        public string ClientId { get; set; } = "";

        public string Uid { get; set; } = "";

        public short? Token { get; set; }
    }
}
