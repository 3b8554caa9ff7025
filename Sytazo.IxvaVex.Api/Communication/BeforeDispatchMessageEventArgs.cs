using System;

namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Raised before a message is dispatched; a handler may stop the dispatch with <see cref="IsAbort"/>.
    /// </summary>
    public class BeforeDispatchMessageEventArgs : EventArgs
    {
        public BeforeDispatchMessageEventArgs(int messageID, int contentID, string rawMessage, ICommunicationClient client)
        {
            MessageID = messageID;
            ContentID = contentID;
            RawMessage = rawMessage;
            Client = client;
        }

        public int MessageID { get; }

        public int ContentID { get; }

        public string RawMessage { get; }

        public ICommunicationClient Client { get; }

        public bool IsAbort { get; set; }
    }
}
