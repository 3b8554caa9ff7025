/*
 * Request body for the SyncDocumentPages route. It holds document metadata, user credentials and a
 * source string, plus both DocumentPageCount, the total page count, and PageInfos, the entries
 * being synced, which may cover only part of the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 同步文档页请求
/// </summary>
public class SyncDocumentPagesRequest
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
    /// 文档页总数
    /// </summary>
    [JsonProperty("documentPageCount")]
    public int DocumentPageCount { get; set; }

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
    /// 文档页信息
    /// </summary>
    [JsonProperty("pageInfos")]
    public IReadOnlyList<DocumentPageInfo>? PageInfos { get; set; }

    /// <summary>
    /// 来源
    /// </summary>
    [JsonProperty("source")]
    public string? Source { get; set; }

    public override string ToString()
    {
        // Log form: the token is masked and pages are shown by index and path, while Source and
        // DocumentType are omitted. For example, document d1 with 3 total pages and one entry
        // prints DocumentPageCount=3, PageInfos=(ImageIndex=0, ImagePath=p). A null PageInfos
        // prints nothing after "PageInfos=".
        return $"Id={DocumentId}, Name={DocumentName}, Uid={Uid}, Token=***, DocumentPageCount={DocumentPageCount}, PageInfos={string.Join(",", PageInfos?.Select(p => $"(ImageIndex={p.ImageIndex}, ImagePath={p.ImagePath})") ?? Array.Empty<string>())}";
    }
}
