using System;
using System.Net;
using System.Threading.Tasks;
using Sytazo.IxvaVex.Api.Communication.Messages;

namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// A connection to a phone or tablet that speaks the JSON message protocol.
    /// </summary>
    public interface ICommunicationClient
    {
        string ClientIdentifier { get; }

        IPEndPoint LocalEndPoint { get; }

        IPEndPoint RemoteEndPoint { get; }

        bool Connected { get; }

        event EventHandler? Stopped;

        Task<bool> Send(Message message);

        Task<bool> Send(string data, Message? message = null);

        /// <summary>
        /// Sends a message that answers no request: <paramref name="body"/> under content id
        /// <paramref name="contentId"/> of group <paramref name="messageId"/>.
        /// </summary>
        Task<bool> Send<TBody>(int messageId, int contentId, TBody body, bool isCritical = false)
            => Send(new Message<MessageContent<TBody>, TBody>
            {
                MessageID = messageId,
                Content = new MessageContent<TBody> { ID = contentId, Body = body },
            });

        void Start();

        void Stop();
    }
}
