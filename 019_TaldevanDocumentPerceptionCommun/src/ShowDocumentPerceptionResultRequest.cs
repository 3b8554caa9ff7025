/*
 * Request body for the ShowDocumentPerceptionResult route. It carries the document, the pages
 * whose results are to be shown and a relative position for the result window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 显示文档感知结果请求
/// </summary>
public class ShowDocumentPerceptionResultRequest
{
    /// <summary>
    /// 文档ID
    /// </summary>
    [JsonProperty("documentId")]
    public string DocumentId { get; set; } = null!;

    /// <summary>
    /// 文档页信息
    /// </summary>
    [JsonProperty("pageInfos")]
    public IReadOnlyList<DocumentPageInfo>? PageInfos { get; set; }

    /// <summary>
    /// 相对布局位置的确定
    /// </summary>
    [JsonProperty("relativePoint")]
    public RelativePoint RelativePoint { get; set; } = null!;

    public override string ToString()
    {
        // Produces a log form that lists pages by index and URL. For example, two pages print as
        // (ImageIndex=0, ImageUrl=a),(ImageIndex=1, ImageUrl=b). A null PageInfos prints nothing
        // after "PageInfos=".
        return $"DocumentId={DocumentId}, RelativePoint={RelativePoint}, PageInfos={string.Join(",", PageInfos?.Select(p => $"(ImageIndex={p.ImageIndex}, ImageUrl={p.ImageUrl})") ?? Array.Empty<string>())}";
    }
}
