using Taldevan.DocumentPerception.Communication;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 开始文档感知响应
/// </summary>
public class StartDocumentPerceptionResponse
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
