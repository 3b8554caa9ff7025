using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 感知状态变化
/// </summary>
public class DocumentPerceptionStatusChangedInfo
{
    /// <summary>
    /// Id
    /// </summary>
    [JsonProperty("documentId")] public string DocumentId { get; set; } = null!;

    /// <summary>
    /// 文档页信息
    /// </summary>
    [JsonProperty("pageInfo")]
    public DocumentPageInfo PageInfo { get; set; } = null!;

    /// <summary>
    /// 状态
    /// </summary>
    [JsonProperty("status")] public bool HasResult { get; set; }
}
