/*
 * Carries one received chat message to event handlers: the sender's id and name, the message id,
 * text, type, target type, a timestamp and an extras string. Every value is set once in the
 * constructor and exposed through get-only properties, so handlers can read it but not change it.
 */
using Sytazo.InstantMessaging.DataModel;
using System;

namespace Sytazo.InstantMessaging
{
    public class IMMessageEventArgs : EventArgs
    {
        /// <summary>
        /// No argument is checked, so nulls and empty strings are stored exactly as given.
        /// </summary>
        public IMMessageEventArgs(string fromId, string fromName, ulong messageId, string message, MessageType messageType,
            MessageTargetType messageTargetType, ulong timeStamp, string extras)
        {
            FromId = fromId;
            FromName = fromName;
            MessageId = messageId;
            Message = message;
            MessageType = messageType;
            MessageTargetType = messageTargetType;
            TimeStamp = timeStamp;
            Extras = extras;
        }

        public string FromId
        {
            get;
        }

        public string FromName
        {
            get;
        }

        public ulong MessageId
        {
            get;
        }

        public string Message
        {
            get;
        }

        public MessageType MessageType
        {
            get;
        }

        public MessageTargetType MessageTargetType
        {
            get;
        }

        public ulong TimeStamp
        {
            get;
        }

        public string Extras
        {
            get;
        }

    }
}
