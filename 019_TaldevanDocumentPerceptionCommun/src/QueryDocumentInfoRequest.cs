using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 获取文档信息请求
/// </summary>
public class QueryDocumentInfoRequest
{
    /// <summary>
    /// 文档ID
    /// </summary>
    [JsonProperty("documentId")]
    public string DocumentId { get; set; } = null!;

    /// <summary>
    /// 文档类型
    /// </summary>
    [JsonProperty("documentType")]
    public int DocumentType { get; set; }

    /// <summary>
    /// 文档名称
    /// </summary>
    [JsonProperty("documentName")]
    public string DocumentName { get; set; } = "";

    /// <summary>
    /// 用户ID
    /// </summary>
    [JsonProperty("uid")]
    public string Uid { get; set; } = null!;

    /// <summary>
    /// 用户Token
    /// </summary>
    [JsonProperty("token")]
    public string Token { get; set; } = null!;

    /// <summary>
    /// 应用来源
    /// </summary>
    [JsonProperty("source")]
    public string Source { get; set; } = null!;

    /// <summary>
    /// The token is masked so the request can be logged without exposing it.
    /// </summary>
    public override string ToString()
    {
        // DocumentName defaults to an empty string, so it prints empty rather than null when not
        // set.
        return
            $"DocumentId={DocumentId}, DocumentType={DocumentType}, DocumentName={DocumentName}, Uid={Uid}, Token=***, Source={Source}";
    }
}
