using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Api.Communication.Messages
{
    /// <summary>
    /// A message of the phone protocol: {"messageId", "content": {"id", "body"}, "traceId", "fromAppCode"}.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// The message group.
        /// </summary>
        [JsonProperty("messageId")]
        public int MessageID { get; set; }

        [JsonProperty("traceId")]
        public string? TraceID { get; set; }

        /// <summary>
        /// The app that sent the message.
        /// </summary>
        [JsonProperty("fromAppCode")]
        public string FromAppCode { get; set; } = "";

        /// <summary>
        /// Leaves the sent message out of the communication log.
        /// </summary>
        [JsonIgnore]
        public bool NoCommunicationLog { get; set; }

        /// <summary>
        /// Builds the answer to this message, carrying its trace id.
        /// </summary>
        public Message<MessageContent<T>, T> MakeResponse<T>(int messageId, int contentId, T body)
        {
            return new Message<MessageContent<T>, T>
            {
                MessageID = messageId,
                TraceID = TraceID,
                Content = new MessageContent<T> { ID = contentId, Body = body },
            };
        }
    }
}
