using Sytazo.IxvaVex.Api.Communication;

namespace Sytazo.IxvaVex.Api.Utility
{
    /// <summary>
    /// Message groups (the "messageId" of a message) by phone module.
    /// </summary>
    public static class CommunicationModule
    {
        /// <summary>
        /// Annotation on photo shows: the same group as the photo-show commands.
        /// </summary>
        public const int WiiShow = MessageTypeGroup.PhotoShows;
    }
}
