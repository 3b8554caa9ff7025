using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Api.Communication.Messages
{
    /// <summary>
    /// The content of a message: its id within the group and its body.
    /// </summary>
    public class MessageContent<T>
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("body")]
        public T Body { get; set; } = default!;
    }
}
