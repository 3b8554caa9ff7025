namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Message groups (the "messageId" of a message) of the PPT remote control.
    /// </summary>
    public static class SubprotocolType
    {
        public const int PptAssistant = 18;
    }
}
