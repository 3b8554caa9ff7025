namespace Sytazo.IxvaVex.CommonAssistant.Messages
{
    public class ResponseShakeHandsMessageBody
    {
        public int Protocol { get; set; }

        public string? ClientName { get; set; }

        public int Result { get; set; }
    }
}
