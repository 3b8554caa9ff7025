using System;
using System.Collections.Generic;
using Sytazo.IxvaVex.Api.Communication.Messages;

namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Hands each received message to the handler registered for its group and content id.
    /// </summary>
    public interface IMessageDispatcher
    {
        event EventHandler<BeforeDispatchMessageEventArgs>? BeforeDispatchMessage;

        void RegisterMessageType<TBody>(int messageID, int contentID, Action<ICommunicationClient, Message<MessageContent<TBody>, TBody>> handler, bool noDispatchLog = false)
            where TBody : class;

        void RegisterMessageType<TContent, TBody>(int messageID, int contentID, Action<ICommunicationClient, Message<TContent, TBody>> handler, bool noDispatchLog = false)
            where TContent : MessageContent<TBody>
            where TBody : class;

        IList<string> GetRegisteredMessageIds();
    }
}
