/*
 * Stores the device MAC address as one string entry of the Configuration store; Device reads it
 * and writes it.
 */
using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
///  设备相关的配置文件，对应CustomSetting中的 DeviceInfoConfiguration
/// </summary>
internal class DeviceInfoConfiguration : Configuration
{
    /// <summary>
    ///  设备码(Mac码)
    /// </summary>
    public string Mac
    {
        get => GetString(nameof(Mac))!;

        set => SetValue(value, nameof(Mac));
    }
}
