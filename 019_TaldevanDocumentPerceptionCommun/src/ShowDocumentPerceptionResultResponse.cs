using Taldevan.DocumentPerception.Communication;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 显示文档感知结果响应
/// </summary>
public class ShowDocumentPerceptionResultResponse
{
    /// <summary>
    /// 是否成功
    /// </summary>
    [JsonProperty("success")]
    public bool Success { get; set; }

    /// <summary>
    /// 消息
    /// </summary>
    [JsonProperty("message")]
    public string? Message { get; set; }
}
