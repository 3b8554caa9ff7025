using System.Text.Json;

namespace TorleBex.Network
{
    /// <summary>
    /// 与本地AI服务往来的一条WebSocket消息（JSON文本）。
    /// 客户端发出 Query/Call/Subscribe 请求，服务以同一 Id 的 Response 应答，并以 Event 推送已订阅的事件。
    /// </summary>
    public class VelsatecAiWebSocketMessage
    {
        public const string Query = "Query";
        public const string Call = "Call";
        public const string Subscribe = "Subscribe";
        public const string Response = "Response";
        public const string Event = "Event";

        public long Id { get; set; }

        public string Type { get; set; } = "";

        /// <summary>
        /// 请求的路径，调用为 [服务, 方法]；事件为 [事件, 子事件]
        /// </summary>
        public string[]? Path { get; set; }

        public bool IsSubscribe { get; set; }

        public JsonElement? Params { get; set; }

        /// <summary>
        /// 应答码，0 为成功
        /// </summary>
        public int Code { get; set; }

        public string? Message { get; set; }

        public JsonElement? Data { get; set; }
    }
}
