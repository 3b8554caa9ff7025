using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 重启文档感知信息
/// </summary>
public class RestartDocumentPerceptionInfo
{
    /// <summary>
    /// Id
    /// </summary>
    [JsonProperty("documentId")]
    public string DocumentId { get; set; } = null!;
}
