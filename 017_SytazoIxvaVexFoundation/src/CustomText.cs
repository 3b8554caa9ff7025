using Sytazo.IxvaVex.Api.SIA;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 客户自定义部分，如链接等
/// </summary>
public class CustomText
{
    /// <summary>
    /// A static field rather than a const, so it can be reassigned at runtime; every reader sees
    /// the current value.
    /// </summary>
    public static string DisplayAppName = "示例课堂助手";

    /// <summary>
    /// 教育云host 
    /// </summary>
    public static string EduHost => AppConfigurator.Of<CloudConfiguration>().EduHost;

    /// <summary>
    ///  反馈使用的搜课Id
    /// </summary>
    public const string FeedbackProductId = "<feedback-product-id>";

    /// <summary>
    ///官网下载链接地址
    /// </summary>
    public const string LatestVersionDownloadUrl = "http://e.vendor.example/download/file?code=IxvaVex";

    /// <summary>
    ///官网地址
    /// </summary>
    public const string OfficialWebsite = "https://www.vendor.example/index.php/Product/soft/cat_id/130/nid/408";
}
