using System;
using System.Threading.Tasks;
using Sytazo.IxvaVex.Api.Communication.Messages;

namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Publishes messages to the MQTT broker and hands received ones to the callback of their topic.
    /// </summary>
    public interface IMqttMessageDispatcher : IDisposable
    {
        string CreateTraceId();

        Task<bool> PublishMessageAsync(MqttMessage mqttMessage);

        Task<bool> RegisterMessageAsync(string topic, Action<MqttMessage> callback);

        Task<bool> UnsubscribeAsync(string topic);
    }
}
