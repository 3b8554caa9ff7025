/*
 * Defines the JSON bodies of the WebRtc mirror messages, mapped by Newtonsoft.Json to camelCase
 * keys. The start request carries the SDP offer and optional ICE servers. The reply returns a
 * numeric code, trace id, reason and SDP answer. The remaining bodies carry ICE candidate strings
 * and a screen orientation number.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.WebRtcAssistant.Message
{
    [JsonObject]
    public class StartMirrorMessageContent
    {
        [JsonProperty("offer")]
        public string? Offer { get; set; }
        
        [JsonProperty("iceServers")]
        public List<RtcIceServer>? IceServers { get; set; }
    }

    [JsonObject]
    public class RtcIceServer
    {
        [JsonProperty("username")]
        public string? UserName { get; set; }
        [JsonProperty("hostname")]
        public string? HostName { get; set; }
        /// <summary>
        /// List properties start as empty lists, so an absent key leaves an empty list rather than
        /// null.
        /// </summary>
        [JsonProperty("urls")]
        public List<string> Urls { get; set; } = new();
        [JsonProperty("credential")]
        public string? Credential { get; set; }
        [JsonProperty("tlsCertPolicy")]
        public int TlsCertPolicy { get; set; }
        [JsonProperty("tlsAlpnProtocols")]
        public List<string> TlsAlpnProtocols { get; set; } = new();
        [JsonProperty("tlsEllipticCurves")]
        public List<string> TlsEllipticCurves { get; set; } = new();
    }

    [JsonObject]
    public class StartMirrorReplyMessageContent
    {
        /// <summary>
        /// Set by the handler to 0 on success, -1 for a missing offer, -2 for a failed start and -3
        /// when another client is mirroring.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }
        
        [JsonProperty("traceId")]
        public string? TraceId { get; set; }
        
        [JsonProperty("reason")]
        public string? Reason { get; set; }

        [JsonProperty("answer")]
        public string? Answer { get; set; }
    }

    [JsonObject]
    public class GatherCandidatesMessageContent
    {
        [JsonProperty("candidates")]
        public List<string>? Candidates { get; set; }
    }

    [JsonObject]
    public class MobileOrientationChangeMessageContent
    {
        [JsonProperty("orientation")]
        public int Orientation { get; set; }
    }
}
