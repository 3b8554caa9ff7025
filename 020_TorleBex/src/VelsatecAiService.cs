/*
 * Exposes a VelsatecAiWebSocketClient that it creates and owns. It offers the client's connection
 * state, forwards the connection-status event straight to the client, and sends subscribe, query
 * and call requests addressed by topic path or by "Activation" plus a method name. Incoming client
 * events are filtered for the CCSAgentChanged sub-event, whose JSON payload is deserialized and
 * raised again as this service's CCSAgentChanged event. SubscribeCCSAgentChangedEventAsync sends
 * the subscription request for that event path, and Dispose disposes the client.
 */
using System.Text.Json;

namespace TorleBex
{
    public class VelsatecAiService : IDisposable
    {
        public VelsatecAiService(IVelsatecAiLogger logger)
            : this(new WebSocketContext(), logger) 
        { 
        }

        public VelsatecAiService(WebSocketContext context, IVelsatecAiLogger logger)
        {
            this.WebSocketClient = new VelsatecAiWebSocketClient(context, logger);
            // The handler is attached once here, for the whole life of the client.
            this.WebSocketClient.EventReceived += OnEventReceived;
        }

        /// <summary>
        /// WebSocket客户端
        /// </summary>
        public VelsatecAiWebSocketClient WebSocketClient { get; }

        public event EventHandler<TorleBex.Models.VelsatecAiServiceConnectionStatusChangedEventArgs>? ConnectionStatusChanged
        {
            // Handlers are stored on the client itself; this service keeps no list of its own.
            add => this.WebSocketClient.ConnectionStatusChanged += value;
            remove => this.WebSocketClient.ConnectionStatusChanged -= value;
        }

        /// <summary>
        /// 服务可用
        /// </summary>
        /// <returns></returns>
        public bool IsServiceAvailable()
        {
            // Reflects only the client's connection flag; no request is sent.
            return this.WebSocketClient.IsConnected;
        }

        private void OnEventReceived(object? sender, TorleBex.Models.VelsatecAiServiceEventArgs e)
        {
            // Events with a different sub-event or no JSON data are dropped; malformed JSON makes
            // Deserialize throw inside the client's event raise.
            if (e != null && e.SubEvent == "CCSAgentChanged" && e.JsonData != null)
            {
                var data = JsonSerializer.Deserialize<TorleBex.Models.CCSServiceChangedInfo>(e.JsonData);
                // A payload of JSON null deserializes to null and is dropped.
                if (data != null)
                {
                    // The sender is this service, not the WebSocket client.
                    this.CCSAgentChanged?.Invoke(this, new TorleBex.Models.CCSAgentChangedEventArgs(data));
                }
            }
        }

        /// <summary>
        /// 当 <see cref="CCSAgentInfo"/> 属性值发生改变时触发此事件
        /// </summary>
        [Obsolete("不再维护，只做保留的接口")]
        public event EventHandler<TorleBex.Models.CCSAgentChangedEventArgs>? CCSAgentChanged;

        /// <summary>
        /// 设置监听CCSAgentChanged事件，订阅后可在 <see cref="CCSAgentChanged"/> 响应
        /// </summary>
        /// <param name="isSubscribe"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public Task<TorleBex.Models.VelsatecAiServiceExecutionResult> SubscribeCCSAgentChangedEventAsync(bool isSubscribe, CancellationToken token)
        {
            // Uses the path Dnssd/CCSAgentChanged and passes the subscribe flag through unchanged.
            return this.WebSocketClient.SubscribeAsync(new[] { "Dnssd", "CCSAgentChanged" }, isSubscribe, token);
        }

        /// <summary>
        /// 获取CCS Agent服务信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [Obsolete("不再维护，只做保留的接口")]
        public Task<TorleBex.Models.VelsatecAiServiceExecutionResult<TorleBex.Models.CCSAgentInfo>> GetCurrentCCSAgentAsync(CancellationToken token)
        {
            // Sends a query on the path Dnssd/CCSAgent rather than a call request.
            return this.WebSocketClient.SendQueryRequestAsync<TorleBex.Models.CCSAgentInfo>(new[] { "Dnssd", "CCSAgent" }, token);
        }

        /// <summary>
        /// 发送容器服务激活请求
        /// </summary>
        /// <param name="requestParams"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public Task<TorleBex.Models.VelsatecAiServiceExecutionResult<TorleBex.Models.ActivateServiceResult>> ActivateService(TorleBex.Models.ActivateServiceRequestParams requestParams, CancellationToken token)
        {
            // The call targets "Activation" with the method name, and requestParams is passed
            // through as given.
            return this.WebSocketClient.SendCallRequestAsync<TorleBex.Models.ActivateServiceResult>("Activation", "ActivateService", requestParams, token);
        }

        /// <summary>
        /// 发送查询可用CCS Agent节点请求
        /// </summary>
        /// <param name="requestParams"></param>
        /// <param name="token"></param>
        public Task<TorleBex.Models.VelsatecAiServiceExecutionResult<IList<TorleBex.Models.ActivationCCSInfo>>> GetAllEffectiveCCSNodes(TorleBex.Models.GetServiceActivationStatusRequestParams requestParams, CancellationToken token = default)
        {
            // Unlike the other call methods, the token is optional here and defaults to none.
            return this.WebSocketClient.SendCallRequestAsync<IList<TorleBex.Models.ActivationCCSInfo>>("Activation", "GetAllEffectiveCCSNodes", requestParams, token);
        }

        /// <summary>
        /// 发送获取激活的服务状态请求
        /// </summary>
        /// <param name="requestParams"></param>
        /// <param name="token"></param>
        public async Task<TorleBex.Models.VelsatecAiServiceExecutionResult<TorleBex.Models.ServiceActivationStatus>> GetServiceActivationStatus(TorleBex.Models.GetServiceActivationStatusRequestParams requestParams, CancellationToken token)
        {
            // The result is awaited rather than returned directly, which yields the same outcome
            // to the caller.
            return await this.WebSocketClient.SendCallRequestAsync<TorleBex.Models.ServiceActivationStatus>("Activation", "GetServiceActivationStatus", requestParams, token);
        }

        public void Dispose()
        {
            // Disposes the owned client; the event handler attached in the constructor is not
            // removed.
            this.WebSocketClient.Dispose();
        }
    }
}
