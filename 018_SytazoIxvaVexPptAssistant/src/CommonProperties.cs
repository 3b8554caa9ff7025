namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 公共属性。
/// </summary>
static class CommonProperties
{
    /// <summary>
    /// office 版本。
    /// </summary>
    /// <type>string</type>
    public const string OfficeVersion = "office_version";

    /// <summary>
    /// Office或WPS。
    /// </summary>
    /// <type>string</type>
    public const string OfficeOrWps = "office_or_wps";
}
