using System.Collections.Generic;
using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 文档信息
/// </summary>
public class DocumentInfo
{
    /// <summary>
    /// 文档页信息列表
    /// </summary>
    [JsonProperty("pageInfos")] public IReadOnlyList<DocumentPageInfo>? PageInfos { get; set; }
}
