/*
 * Reads MQTT connection settings and checks host reachability. Each property fetches
 * MqttConfiguration from SIA.AppConfigurator on every access, so MqttClient always uses the
 * current host, port and TLS flag.
 */
using System.Net.NetworkInformation;
using System.Text;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Communication.Mqtt;

public class MqttHelper
{
    /// <summary>
    /// 发布或订阅的端口号。
    /// </summary>
    public static int MqttServerPort => SIA.AppConfigurator.Of<MqttConfiguration>().ServerPort;

    /// <summary>
    /// mqtt服务器的Host
    /// </summary>
    public static string MqttServerHost => SIA.AppConfigurator.Of<MqttConfiguration>().ServerHost;

    /// <summary>
    /// 是否使用TLS连接mqtt服务器。
    /// </summary>
    public static bool MqttUseTls => SIA.AppConfigurator.Of<MqttConfiguration>().UseTls;
    /// <summary>
    /// 快速检测mqtt服务端是否可用。
    /// </summary>
    /// <returns>是否可用。</returns>
    public static Task<bool> CheckEnvironmentAvailableAsync()
    {
        // The synchronous Ping runs on the thread pool so the caller is not blocked while waiting
        // for the reply.
        return Task.Run(() =>
        {
            var ping = new Ping();
            // This only tests ICMP reachability of the host, not whether the MQTT port accepts
            // connections. A host name that cannot be resolved makes Send throw, which faults the
            // returned task.
            var pingReply = ping.Send(MqttServerHost);
            // On success the reply details are written as one multi-line log entry, and the method
            // returns true.
            if (pingReply.Status == IPStatus.Success)
            {
                var sb = new StringBuilder();
                sb.AppendLine($"[MqttClient] Address: {pingReply.Address.ToString()} ");
                sb.AppendLine($"[MqttClient] RoundTrip time: {pingReply.RoundtripTime} ");
                sb.AppendLine($"[MqttClient] Time to live: {pingReply.Options?.Ttl} ");
                sb.AppendLine($"[MqttClient] Don't fragment: {pingReply.Options?.DontFragment} ");
                sb.AppendLine($"[MqttClient] Buffer size: {pingReply.Buffer.Length} ");
                Log.Info(sb.ToString());
                return true;
            }
            Log.Info($"[MqttClient] Status : {pingReply.Status}");
            return false;
        });
    }
}
