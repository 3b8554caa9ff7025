using Taldevan.DocumentPerception.Communication;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 获取文档信息响应
/// </summary>
public class QueryDocumentInfoResponse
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

    /// <summary>
    /// 数据
    /// </summary>
    [JsonProperty("data")]
    public DocumentInfo? Data { get; set; }
}
