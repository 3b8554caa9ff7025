namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Message groups (the "messageId" of a message) of the phone assistants.
    /// </summary>
    public static class MessageTypeGroup
    {
        public const int PhotoShows = 4;
    }
}
