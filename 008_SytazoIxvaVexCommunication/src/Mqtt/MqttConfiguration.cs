using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Communication.Mqtt;

/// <summary>
/// mqtt服务器的连接配置。
/// </summary>
internal class MqttConfiguration : Configuration
{
    public string ServerHost => GetString(nameof(ServerHost)) ?? "192.168.153.253";

    public int ServerPort => GetInt32(nameof(ServerPort)) ?? 1883;

    public bool UseTls => GetBoolean(nameof(UseTls)) ?? true;
}
