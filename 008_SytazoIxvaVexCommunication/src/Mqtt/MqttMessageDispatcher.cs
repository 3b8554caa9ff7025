/*
 * Routes MQTT messages to callbacks by topic. RegisterMessageAsync subscribes through MqttClient
 * and stores the callback only if the subscription succeeded. When MqttClient raises
 * MessageReceived, the handler looks up the incoming topic, deserializes the JSON payload into an
 * MqttMessage and invokes the callback. Unsubscribing removes the entry only after the broker call
 * succeeds.
 */
using System.Collections.Concurrent;
using System.Text;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using MQTTnet;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Communication.Mqtt;

/// <inheritdoc />
internal class MqttMessageDispatcher : IMqttMessageDispatcher
{
    /// <summary>
    /// Each topic keeps at most one callback.
    /// </summary>
    private readonly ConcurrentDictionary<string, Action<MqttMessage>> _callbackDictionary;

    /// <inheritdoc />
    public MqttMessageDispatcher()
    {
        _callbackDictionary = new ConcurrentDictionary<string, Action<MqttMessage>>();
        // The handler attaches to MqttClient's static event, so every dispatcher instance receives
        // every incoming message.
        MqttClient.MessageReceived += MqttClientOnMessageReceived;
    }

    /// <summary>
    /// 获取消息追踪的标识。
    /// </summary>
    /// <returns></returns>
    public string CreateTraceId()
    {
        // The counter starts at 1 and is incremented before use, so the first id returned is "2".
        // Interlocked keeps ids unique across threads.
        return Interlocked.Increment(ref _traceId).ToString();
    }
    
    /// <inheritdoc />
    public Task<bool> PublishMessageAsync(MqttMessage mqttMessage)
    {
        Log.Info("[Mqtt] 发布消息" + mqttMessage.Method + ".");
        return MqttClient.PublishAsync(mqttMessage);
    }

    /// <inheritdoc />
    public async Task<bool> RegisterMessageAsync(string topic, Action<MqttMessage> callback)
    {
        Log.Info("[Mqtt] 注册消息处理器" + topic + ".");
        var result = await MqttClient.SubscribeAsync(topic);
        if (result)
        {
            // TryAdd keeps an existing entry. Registering the same topic again returns true but
            // leaves the first callback in place.
            _callbackDictionary.TryAdd(topic, callback);
        }
        return result;
    }
    
    /// <summary>
    /// 取消订阅消息。
    /// </summary>
    /// <param name="topic">主题。</param>
    /// <returns>异步任务。</returns>
    public async Task<bool> UnsubscribeAsync(string topic)
    {
        Log.Info("[Mqtt] 取消订阅消息" + topic + ".");
        var result = await MqttClient.Unsubscribe(topic);
        if (result)
        {
            // The entry is removed only after the broker confirms the unsubscribe. On failure the
            // callback stays registered.
            _callbackDictionary.TryRemove(topic, out var _);
        }
        return result;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Only the callback table is cleared. Later messages find no entry and are dropped.
        _callbackDictionary.Clear();
    }

    private void MqttClientOnMessageReceived(object? sender, MqttApplicationMessageReceivedEventArgs e)
    {
        var message = e.ApplicationMessage;
        // The lookup uses the incoming message's exact topic string. Messages on topics without a
        // callback are ignored before any deserialization.
        if (_callbackDictionary.TryGetValue(message.Topic, out var callback) == false)
            return;
        // The payload is read as UTF-8 JSON. Invalid JSON throws from DeserializeObject inside
        // this handler, while a payload that deserializes to null is skipped.
        var data = JsonConvert.DeserializeObject<MqttMessage>(Encoding.UTF8.GetString(e.ApplicationMessage.Payload));
        if (data == null)
        {
            return;
        }

        callback?.Invoke(data);
    }

    private static int _traceId = 1;
}
