namespace Sytazo.IxvaVex.CommonAssistant.Messages
{
    /// <summary>
    /// 9001: a phone asks to shake hands.
    /// </summary>
    public class RequestShakeHandsMessageBody
    {
        public string ClientName { get; set; } = "";

        public string ClientId { get; set; } = "";

        public string Uid { get; set; } = "";

        /// <summary>
        /// The token the phone read from the pairing QR code.
        /// </summary>
        public short? Token { get; set; }
    }
}
