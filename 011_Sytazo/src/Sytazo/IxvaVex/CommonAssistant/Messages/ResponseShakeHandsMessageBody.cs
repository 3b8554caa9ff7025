namespace Sytazo.IxvaVex.CommonAssistant.Messages
{
    /// <summary>
    /// 9002: the PC's answer to a handshake; Result 0 accepts it.
    /// </summary>
    public class ResponseShakeHandsMessageBody
    {
        public int Protocol { get; set; }

        public string? ClientName { get; set; }

        public int Result { get; set; }
    }
}
