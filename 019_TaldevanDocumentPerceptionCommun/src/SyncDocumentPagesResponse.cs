using System.Collections.Generic;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 同步文档页响应
/// </summary>
public class SyncDocumentPagesResponse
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
    /// 文档页信息列表
    /// </summary>
    [JsonProperty("pageInfos")]
    public IReadOnlyList<DocumentPageInfo>? PageInfos { get; set; }
}
