namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Message groups (the "messageId" of a message) of the mirroring mini-app.
    /// </summary>
    public static class MessageCategory
    {
        public const int WebRtc = 7;
    }
}
