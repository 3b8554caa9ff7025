using Newtonsoft.Json;

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 文档页信息
/// </summary>
public class DocumentPageInfo
{
    /// <summary>
    /// 图片索引
    /// </summary>
    [JsonProperty("imageIndex")]
    public int ImageIndex { get; set; }

    /// <summary>
    /// 图片Url
    /// </summary>
    [JsonProperty("imageUrl")]
    public string ImageUrl { get; set; } = null!;

    /// <summary>
    /// 图片原始路径
    /// </summary>
    [JsonProperty("imagePath")]
    public string ImagePath { get; set; } = null!;
}
