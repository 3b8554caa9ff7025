namespace Sytazo.IxvaVex.Foundation;

/// <summary>
///  通用上报属性的Name
/// </summary>
internal class EventPropertyIds
{
    /// <summary>
    ///  设备ID
    /// </summary>
    public const string DeviceMacId = "device_mac_id";

    /// <summary>
    ///  应用版本
    /// </summary>
    public const string AppVersion = "app_version";

    /// <summary>
    /// 通道名
    /// </summary>
    public const string Channel = "channel_name";

    /// <summary>
    ///  机器类型
    /// </summary>
    public const string IsIwb = "IsIWB";

    /// <summary>
    /// 统计用户数时区分的名字
    /// </summary>
    public const string Uid = "$tid";
}
