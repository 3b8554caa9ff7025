using Sytazo.InstantMessaging;
using Sytazo.InstantMessaging.DataModel;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;

using Newtonsoft.Json;

using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Communication.IM
{
    /// <summary>
    /// 经即时通讯连接的手机：收发的消息都是发给它的单聊信令。
    /// </summary>
    public class IMCommunicationClient : ICommunicationClient
    {
        private readonly ImService _imService;
        private readonly MessageSources _sources;
        private int _isRunning;

        internal IMCommunicationClient(ImService imService, MessageSources sources)
        {
            _imService = imService;
            _sources = sources;
        }

        /// <summary>
        /// 客户端标识，即手机的应用、用户和平台。
        /// </summary>
        public string ClientIdentifier => $"IM:{_sources.AppId}/{_sources.Uid}/{_sources.Platform}";

        /// <summary>
        /// 即时通讯连接没有网络地址。
        /// </summary>
        public IPEndPoint LocalEndPoint { get; } = new(IPAddress.None, 0);

        public IPEndPoint RemoteEndPoint { get; } = new(IPAddress.None, 0);

        public bool Connected => _isRunning == 1 && _imService.IsConnected;

        public event EventHandler? Stopped;

        public void Start()
        {
            Interlocked.Exchange(ref _isRunning, 1);
        }

        public void Stop()
        {
            if (Interlocked.CompareExchange(ref _isRunning, 0, 1) == 1)
            {
                Stopped?.Invoke(this, EventArgs.Empty);
            }
        }

        public Task<bool> Send(Message message)
        {
            return Send(JsonConvert.SerializeObject(message), message);
        }

        public async Task<bool> Send(string data, Message? message = null)
        {
            // 断开后不会再有发送结果的回调。
            if (!_imService.IsConnected)
            {
                return false;
            }

            try
            {
                var response = await _imService.SendSingleCommandAsync(data, _sources.AppId, new[] { _sources.Platform }, new[] { _sources.Uid }).ConfigureAwait(false);
                if (response.code != 0)
                {
                    Log.Warn($"[IM] Send to {ClientIdentifier} failed, code: {response.code}");
                    return false;
                }

                if (message?.NoCommunicationLog == false)
                {
                    Log.Info($"{ClientIdentifier} Sent message: {data}");
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Warn($"ClientException: {ClientIdentifier}{Environment.NewLine}{e}");
                return false;
            }
        }
    }
}
