using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Api.Communication.Messages
{
    /// <summary>
    /// A message whose content has a body of type <typeparamref name="TBody"/>.
    /// </summary>
    public class Message<TContent, TBody> : Message
        where TContent : MessageContent<TBody>
    {
        [JsonProperty("content")]
        public TContent Content { get; set; } = default!;

        [JsonIgnore]
        public TBody Body => Content.Body;
    }
}
