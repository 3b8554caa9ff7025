/*
 * Request body for the StartDocumentPerception route. It carries the user's uid and token, a
 * source string and the pages to perceive, serialized under the JSON names given by the
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 开始文档感知请求
/// </summary>
public class StartDocumentPerceptionRequest
{
    /// <summary>
    /// 文档ID
    /// </summary>
    [JsonProperty("documentId")]
    public string DocumentId { get; set; } = null!;

    /// <summary>
    /// 用户Id
    /// </summary>
    [JsonProperty("uid")]
    public string Uid { get; set; } = null!;

    /// <summary>
    /// token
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
        // The token is printed as ***, so this log form does not expose it. Pages are listed by
        // index and local path rather than URL, and a null PageInfos leaves the PageInfos= segment
        // empty.
        return $"DocumentId={DocumentId}, Uid={Uid}, Token=***, Source={Source}, PageInfos={string.Join(",", PageInfos?.Select(p => $"(ImageIndex={p.ImageIndex}, ImagePath={p.ImagePath})") ?? Array.Empty<string>())}";
    }
}
