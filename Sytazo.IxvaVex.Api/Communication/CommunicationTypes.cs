namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Message groups (the "messageId" of a message) of the teacher tablet.
    /// </summary>
    public static class CommunicationTypes
    {
        public const int TabletAssistantPipe = 15;
    }
}
