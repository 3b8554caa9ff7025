using System.Collections.Generic;
using Sytazo.IxvaVex.WebRtcAssistant.Message;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.WebRtcAssistant.Models
{
    /// <summary>
    /// 描述给 WebRTC 使用的 Ice Server 信息
    /// </summary>
    [JsonObject]
    public class RtcIceServers
    {
        /// <summary>
        /// Starts empty, so an instance built without servers serializes an empty "iceServers"
        /// list.
        /// </summary>
        [JsonProperty("iceServers")]
        public List<RtcIceServer> IceServers = new();
    }
}
