using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Api.Communication.Messages
{
    /// <summary>
    /// A message exchanged with a device over MQTT; it is published under the topic of its method.
    /// </summary>
    public class MqttMessage
    {
        [JsonProperty("method")]
        public string Method { get; set; } = "";

        [JsonProperty("traceId")]
        public string? TraceId { get; set; }

        [JsonProperty("data")]
        public object? Data { get; set; }
    }
}
