/*
 * Routes incoming JSON messages to handlers registered under a pair of integer keys, the message
 * ID and the content ID. For each pair, registration stores the concrete Message<TContent, TBody>
 * type, the handler wrapped to accept the base Message, and a flag that turns off the dispatch
 * log. Dispatch reads the JSON twice: first with a resolver that fills only the ID fields, to find
 * the pair, then in full into the stored type. BeforeDispatchMessage subscribers see each message
 * before lookup and can abort it, and an unknown pair gets an automatic reply.
 */
using Sytazo.IO;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sytazo.IxvaVex.Communication
{
    /// <summary>
    /// 消息调度器
    /// </summary>
    class MessageDispatcher : IMessageDispatcher
    {
        /// <summary>
        /// 在分发消息之前触发的事件
        /// </summary>
        public event EventHandler<BeforeDispatchMessageEventArgs>? BeforeDispatchMessage;

        /// <summary>
        /// 注册消息类型
        /// </summary>
        /// <param name="messageID"></param>
        /// <param name="contentID"></param>
        /// <param name="handler"></param>
        /// <param name="noDispatchLog">不需要分发消息日志</param>
        /// <exception cref="InvalidOperationException"></exception>
        public void RegisterMessageType<TBody>(int messageID, int contentID, Action<ICommunicationClient, Api.Communication.Messages.Message<MessageContent<TBody>, TBody>> handler, bool noDispatchLog = false) where TBody : class
        {
            // Covers the common case where the content type is the plain MessageContent<TBody>.
            RegisterMessageType<MessageContent<TBody>, TBody>(messageID, contentID, handler, noDispatchLog);
        }

        /// <summary>
        /// 注册消息类型
        /// </summary>
        /// <param name="messageID"></param>
        /// <param name="contentID"></param>
        /// <param name="handler"></param>
        /// <param name="noDispatchLog">不需要分发消息日志</param>
        /// <exception cref="InvalidOperationException"></exception>
        public void RegisterMessageType<TContent, TBody>(int messageID, int contentID, Action<ICommunicationClient, Api.Communication.Messages.Message<TContent, TBody>> handler, bool noDispatchLog = false)
            where TContent : MessageContent<TBody>
            where TBody : class
        {
            // The inner table for a message ID is made on first use; AddOrUpdate keeps any
            // existing entry, so if two threads race, the loser's table is discarded.
            if (!_idDics.TryGetValue(messageID, out var idDic))
            {
                idDic = new ConcurrentDictionary<int, (Type, Action<ICommunicationClient, Api.Communication.Messages.Message>, bool)>();
                _idDics.AddOrUpdate(messageID, idDic, (key, oldvalue) => oldvalue);
            }
            // 重新赋值是为了线程安全。
            idDic = _idDics[messageID];
            // A content ID can be registered only once per message ID; the exception names the
            // body type already there, read as the second generic argument of the stored
            // Message<TContent, TBody> type.
            if (idDic.ContainsKey(contentID))
            {
                throw new InvalidOperationException($"The ContentID {contentID} of {typeof(TBody).FullName} has already registered by {idDic[contentID].HandlerType.GenericTypeArguments[1].FullName}");
            }

            // The wrapper casts the base Message back to the typed one, which holds because
            // DispatchMessage deserializes into exactly this stored type.
            idDic[contentID] = (typeof(Api.Communication.Messages.Message<TContent, TBody>), (client, message) => handler(client, (Api.Communication.Messages.Message<TContent, TBody>)message), noDispatchLog);
        }

        public IList<string> GetRegisteredMessageIds()
        {
            // Lists only the outer message IDs, as decimal strings; content IDs are not included.
            return _idDics.Keys.Select(x => x.ToString()).ToList();
        }

        /// <summary>
        /// 分发消息
        /// </summary>
        /// <param name="client"></param>
        /// <param name="str"></param>
        public void DispatchMessage(ICommunicationClient client, string str)
        {
            (Type handlerType, Action<ICommunicationClient, Api.Communication.Messages.Message> handler, bool noDispatchLog) dispatchInfo;
            Api.Communication.Messages.Message messageObject;
            try
            {
                // First pass: the resolver skips every other property, so any body shape parses
                // and only messageId, content, id and traceId are filled.
                var idMessageObject = JsonConvert.DeserializeObject<Api.Communication.Messages.Message<MessageContent<object>, object>>(str, new JsonSerializerSettings()
                {
                    ContractResolver = OnlyDeserializeIDContractResolver.Instance,
                })!;
                var messageID = idMessageObject!.MessageID;
                var contentID = idMessageObject.Content.ID;
                var beforeDispatchArgs = new BeforeDispatchMessageEventArgs(messageID, contentID, str, client);
                // Subscribers run synchronously; one that sets IsAbort stops the message before
                // lookup and logging, and no reply is sent.
                BeforeDispatchMessage?.Invoke(this, beforeDispatchArgs);
                if (beforeDispatchArgs.IsAbort)
                {
                    return;
                }
                // A miss at either level is handled the same way, e.g. a known message ID paired
                // with a content ID that was never registered.
                if (!_idDics.TryGetValue(messageID, out var idDic) || !idDic.TryGetValue(contentID, out dispatchInfo))
                {
                    Log.Warn($"Unregistered message{Environment.NewLine}content: {str}");
                    OnUnregisteredMessage(client, idMessageObject);
                    return;
                }
                // Second pass: the full text is parsed again into the exact type stored at
                // registration.
                messageObject = (JsonConvert.DeserializeObject(str, dispatchInfo.handlerType) as Api.Communication.Messages.Message)!;
                if (!dispatchInfo.noDispatchLog)
                {
                    Log.Info($"Dispatch message from {client.ClientIdentifier}:{Environment.NewLine}{str}");
                }
            }
            catch (Exception ex)
            {
                // Any failure up to here, such as invalid JSON, a missing content object, a
                // throwing subscriber or a failed reply, is logged and the message is dropped.
                Log.Error($"Parse message failed{Environment.NewLine}content: {str}{Environment.NewLine}client: {client.ClientIdentifier}{Environment.NewLine}Exception: ", ex);
                return;
            }
            // Handler exceptions are caught separately, so they are logged as handler failures and
            // never reach the caller.
            try
            {
                dispatchInfo.handler(client, messageObject);
            }
            catch (Exception ex)
            {
                Log.Error($"Excute message handler failed{Environment.NewLine}Exception: ", ex);
            }
        }

        private void OnUnregisteredMessage(ICommunicationClient client, Api.Communication.Messages.Message<MessageContent<object>, object> message)
        {
            // The response carries -1 as its second argument and a body whose JSON field "id"
            // holds the unmatched content ID.
            client.Send(message.MakeResponse(message.MessageID, -1, new UnregisteredMessageResponseBody() { MessageContentID = message.Content.ID }));
        }

        private readonly ConcurrentDictionary<int, ConcurrentDictionary<int, (Type HandlerType, Action<ICommunicationClient, Api.Communication.Messages.Message> Handler, bool noDispatchLog)>> _idDics = new();

        /// <summary>
        /// The names tested below are JSON names, taken after the base resolver has applied any
        /// attributes.
        /// </summary>
        internal class OnlyDeserializeIDContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (property.PropertyName != "messageId"
                    && property.PropertyName != "content"
                    && property.PropertyName != "id"
                    && property.PropertyName != "traceId"
                    )
                {
                    // Only reading from JSON is turned off; these properties still serialize.
                    property.ShouldDeserialize = _ => false;
                }
                return property;
            }
            /// <summary>
            /// Reusing one shared instance lets Json.NET reuse the contracts it caches per
            /// resolver.
            /// </summary>
            public static OnlyDeserializeIDContractResolver Instance = new();
        }
        internal class UnregisteredMessageResponseBody
        {
            [JsonProperty("id")]
            public int MessageContentID { get; set; }
        }
    }
}
