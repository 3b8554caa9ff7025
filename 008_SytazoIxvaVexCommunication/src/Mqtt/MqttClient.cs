/*
 * Wraps one process-wide MQTT connection. Every publish, subscribe and unsubscribe first connects
 * lazily if needed, and reports failure as false instead of throwing. Connect runs one caller at a
 * time. It builds the options from MqttHelper settings and, when present, a client certificate
 * embedded in the assembly. Incoming messages are re-raised through the static MessageReceived
 * event, which MqttMessageDispatcher subscribes to.
 */
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Sytazo.IO;
using Sytazo.Net.WebServices;
using Sytazo.IxvaVex.Api.Communication.Messages;
using MQTTnet;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Communication.Mqtt;

/// <summary>
/// 基于Mqtt协议与设备通信的类。
/// </summary>
public static class MqttClient
{
    /// <summary>
    /// Created once when the type initializes, so the receive handler is attached exactly once for
    /// the life of the process.
    /// </summary>
    private static readonly IMqttClient MqttBaseClient =
        CreateMqttBaseClient();
    /// <summary>
    /// Name of the embedded resource that holds the client certificate.
    /// </summary>
    private const string Certificate = "Sytazo.IxvaVex.Communication.Mqtt.Mqtt.windows.pfx";
    
    /// <summary>
    /// 设备ID
    /// </summary>
    public const string AppId = "IxvaVex";

    /// <summary>
    /// A count of 1 serializes Connect, so concurrent callers do not start parallel connection
    /// attempts. Later callers see IsConnected and return at once.
    /// </summary>
    private static readonly SemaphoreSlim _connectSemaphore = new(1);

    public static bool IsConnected => MqttBaseClient.IsConnected;
    
    /// <summary>
    /// 在接受消息后触发该事件。
    /// </summary>
    internal static event EventHandler<MqttApplicationMessageReceivedEventArgs>? MessageReceived;

    /// <summary>
    /// 尝试连接。
    /// 请在应用程序开始启动时进行连接。
    /// </summary>
    /// <returns>异步连接任务。</returns>
    public static async Task<bool> Connect()
    {
        await _connectSemaphore.WaitAsync();
        try
        {
            // 快速检查是否已经在连接
            if (IsConnected)
            {
                return true;
            }

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceStream = assembly.GetManifestResourceStream(Certificate);
            try
            {
                // A missing certificate only aborts when TLS is on. Without TLS the options are
                // built with an empty certificate list.
                if (resourceStream == null && MqttHelper.MqttUseTls)
                {
                    Log.Error("[MqttClient] Get manifest resource stream failed.");
                    return false;
                }

                // The client id, user name and password are all AppId. TLS is pinned to 1.2,
                // accepts untrusted server certificates and ignores revocation errors.
                var mqttClientOptions = new MqttClientOptionsBuilder()
                    .WithClientId(AppId)
                    .WithTcpServer(MqttHelper.MqttServerHost, MqttHelper.MqttServerPort)
                    .WithTlsOptions(o => o
                        .UseTls(MqttHelper.MqttUseTls)
                        .WithSslProtocols(SslProtocols.Tls12)
                        .WithAllowUntrustedCertificates()
                        .WithIgnoreCertificateRevocationErrors()
                        .WithClientCertificates(resourceStream == null ? new List<X509Certificate2>() : new List<X509Certificate2>
                        {
                            new X509Certificate2(GetByteArray(resourceStream))
                        }))
                    .WithCredentials(AppId, AppId)
                    .Build();

                try
                {
                    // Success means ConnectAsync finished without throwing. The result code is
                    // only logged.
                    var result = await MqttBaseClient.ConnectAsync(mqttClientOptions).ConfigureAwait(false);
                    Log.Info($"[MqttClient] Connect result : {result?.ResultCode}");
                    return true;
                }
                catch (Exception e)
                {
                    Log.Error("[MqttClient] Connect failed.", e);
                    return false;
                }
            }
            finally
            {
                // Disposing here is only possible because the certificate bytes were already
                // copied into the X509Certificate2 while the options were built.
                if (resourceStream != null)
                {
                    await resourceStream.DisposeAsync();
                }
            }
        }
        finally
        {
            _connectSemaphore.Release();
        }
    }

    public static async Task<bool> PublishAsync(MqttMessage mqttMessage)
    {
        // The topic is built from the message's Method. For example, Method "Query" gives
        // "/iwb/request/{AppId}/Query" with AppId filled in.
        var topic = GetTopic(mqttMessage.Method);
        var json = JsonConvert.SerializeObject(mqttMessage);
        return await PublishAsync(new MqttApplicationMessageBuilder()
            .WithPayload(json)
            .WithTopic(topic)
            .Build()).ConfigureAwait(false);
    }

    public static async Task<bool> PublishAsync(MqttApplicationMessage message)
    {
        try
        {
            // Connect only runs when the client is currently disconnected. If that connection
            // fails, nothing is published.
            if (!IsConnected && !await Connect())
            {
                return false;
            }

            await MqttBaseClient.PublishAsync(message);
            return true;
        }
        catch (Exception e)
        {
            Log.Error(e);
            return false;
        }
    }

    public static async Task<bool> SubscribeAsync(string topic)
    {
        try
        {
            // Follows the same connect-then-act pattern as PublishAsync. Exceptions from the
            // broker call are logged and returned as false.
            if (!IsConnected && !await Connect())
            {
                return false;
            }

            await MqttBaseClient.SubscribeAsync(topic);
            return true;
        }
        catch (Exception e)
        {
            Log.Error(e);
            return false;
        }
    }

    /// <summary>
    /// 取消订阅。
    /// </summary>
    /// <param name="topic">主题。</param>
    /// <returns>异步取消订阅任务。</returns>
    public static async Task<bool> Unsubscribe(string topic)
    {
        try
        {
            // Unsubscribing may also open a connection first if the client is currently down.
            if (!IsConnected && !await Connect())
            {
                return false;
            }

            await MqttBaseClient.UnsubscribeAsync(topic);
            return true;
        }
        catch (Exception e)
        {
            Log.Error(e);
            return false;
        }
    }

    private static IMqttClient CreateMqttBaseClient()
    {
        var client = new MqttClientFactory().CreateMqttClient();
        // The handler runs synchronously and returns a completed task, so subscribers run on the
        // library's receive path before it continues.
        client.ApplicationMessageReceivedAsync += e =>
        {
            HandleMessageReceived(e);
            return Task.CompletedTask;
        };
        return client;
    }

    private static void HandleMessageReceived(MqttApplicationMessageReceivedEventArgs arg)
    {
        MessageReceived?.Invoke(null, arg);
    }

    /// <summary>
    /// The buffer is sized from stream.Length, which the manifest resource stream supplies.
    /// </summary>
    static byte[] GetByteArray(Stream stream)
    {
        var byteArray = new byte[stream.Length];
        stream.Read(byteArray, 0, byteArray.Length);
        return byteArray;
    }

    private static string GetTopic(string methodName) => $"/iwb/request/{AppId}/{methodName}";
}
