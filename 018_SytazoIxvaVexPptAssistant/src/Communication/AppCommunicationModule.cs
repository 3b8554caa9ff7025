/*
 * Bridges PowerPoint state to connected clients over the PptAssistant subprotocol. Initialize
 * registers six message handlers with the container's IMessageDispatcher, and each handler answers
 * the requesting client with a response built from the request. It also subscribes to
 * PptAssistantEvents, so slide show and close events push a status notification to every mobile
 * client. All page-change requests run through ChangeSlide, which prepares the windows, moves the
 * page and reads the page numbers back. The info request and the notifications both build their
 * payload through GetPptFileInfo, and no handler runs until Initialize has been called.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using Sytazo.Composition;
using Sytazo.Diagnostics.Trace;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Container = Sytazo.Composition.Container;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.PptAssistant.Communication;

/// <summary>
/// 应用通信模块。
/// </summary>
class AppCommunicationModule
{
    /// <summary>
    /// 通信协议版本。
    /// </summary>
    public const int CommunicationProtocolVersion = 1;

    /// <summary>
    /// Guards Initialize so handlers are not registered twice and events are not subscribed twice.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Used only for the status notification log, which tags each entry with the name of the event
    /// handler that caused it.
    /// </summary>
    private ILogTracer _logger;

    public AppCommunicationModule(ILogTracer logTracer)
    {
        _logger = logTracer;
    }
    /// <summary>初始化。</summary>
    public void Initialize()
    {
        if (_isInitialized)
        {
            return;
        }

        // The flag is set before any registration, so if a registration throws, later calls still
        // return early and do not retry.
        _isInitialized = true;

        // Handlers typed with object do not read the request body; they use the message only to
        // build the response.
        RegisterHandler<object>(
            (int)MessageType.PPT_REQUEST_PROTOCOL_VERSION,
            OnRequestProtocolVersion
            );

        RegisterHandler<object>(
            (int)MessageType.PPT_REQUEST_PPT_INFO,
            OnRequestPptInfo
        );

        RegisterHandler<object>(
            (int)MessageType.PPT_NOTIFY_EXECUTION_RESULT,
            OnReceivedNotifyResult
        );

        RegisterHandler<object>(
            (int)MessageType.PPT_PREVIOUS_PAGE,
            OnRequestPreviousPage
        );

        RegisterHandler<object>(
            (int)MessageType.PPT_NEXT_PAGE,
            OnRequestNextPage
        );
        // The goto handler is the only one whose body is deserialized into a typed model, because
        // it needs the target page number.
        RegisterHandler<ChangeSlideRequestData>(
            (int)MessageType.PPT_GOTO_SLIDE,
            OnRequestGotoSlide
        );
        
        // Each of these events sends a status notification to mobile clients; the close and
        // slide-show-end handlers also minimize the connection window first.
        PptAssistantEvents.SlideShowBegin += OnSlideShowBegin;
        PptAssistantEvents.SlideShowEnd += OnSlideShowEnd;
        PptAssistantEvents.CloseFinal += OnCloseFinal;
        PptAssistantEvents.SlideShowSlideChanged += OnSlideShowSlideChanged;
        PptAssistantEvents.ChangeQrCodeControlWindowVisibility += OnChangeQrCodeControlWindowVisibility;
    }

    /// <summary>
    /// 注册消息处理函数。
    /// </summary>
    /// <typeparam name="TBody">消息体的类型。</typeparam>
    /// <param name="id">消息的 ID。</param>
    /// <param name="handler">消息处理函数。</param>
    private static void RegisterHandler<TBody>(int id,
        Action<ICommunicationClient, Message<MessageContent<TBody>, TBody>> handler)
        where TBody : class
    {
        // The dispatcher is resolved from the container on every call, and each handler is
        // registered under the PptAssistant subprotocol with its message id.
        Container.Current.Get<IMessageDispatcher>()
            .RegisterMessageType((int)SubprotocolType.PptAssistant, id, handler,false);
    }

    /// <summary>接收请求，协议版本。</summary>
    private void OnRequestProtocolVersion(ICommunicationClient client, Message<MessageContent<object>, object> message)
    {
        // The protocol is fixed at CommunicationProtocolVersion, and Disable is true whenever
        // PptServiceHelper reports that the service cannot run.
        client.Send(message.MakeResponse<PptProtocolVersionResponseData>((int)SubprotocolType.PptAssistant,
            (int)MessageType.PPT_RESPONSE_PROTOCOL_VERSION,
            new PptProtocolVersionResponseData()
            {
                Protocol = CommunicationProtocolVersion,
                Disable = !PptServiceHelper.IsPptServiceCanRun()
            }));
    }

    /// <summary>接收请求，ppt信息</summary>
    private void OnRequestPptInfo(ICommunicationClient client, Message<MessageContent<object>, object> message)
    {
        PptFileInfo fileInfo = GetPptFileInfo(out var status);
        // Real data is sent only when PowerPoint info exists and its status is not Unavailable.
        if (fileInfo != null && status != PowerPointStatus.Unavailable)
        {

            PptStatusInfoData data = new PptStatusInfoData() { PptFileInfo = fileInfo, Status = (int)status };
            client.Send(message.MakeResponse<PptStatusInfoData>((int)SubprotocolType.PptAssistant,
                (int)MessageType.PPT_RESPONSE_PPT_INFO,
                data));



            return;
        }
        
        {
            // This fallback always reports Unavailable; fileInfo is null when no info was found,
            // but still holds page data when PowerPoint reported itself Unavailable.
            PptStatusInfoData data = new PptStatusInfoData() { PptFileInfo = fileInfo, Status = (int)PowerPointStatus.Unavailable};
            client.Send(message.MakeResponse<PptStatusInfoData>((int)SubprotocolType.PptAssistant,
                (int)MessageType.PPT_RESPONSE_PPT_INFO,
                data));
        }
    }

    #region 上一页、下一页、跳转页面

    /// <summary>
    /// 上一页
    /// </summary>
    /// <param name="client"></param>
    /// <param name="message"></param>
    private void OnRequestPreviousPage(ICommunicationClient client, Message<MessageContent<object>, object> message)
    {
        // Only the action passed in differs between previous, next and goto; ChangeSlide produces
        // the page numbers or error in the reply.
        ChangeSlideResponseResult data = ChangeSlide(PptAssistantManager.TryPreviousPage);
        client.Send(
            message.MakeResponse<ChangeSlideResponseResult>((int)SubprotocolType.PptAssistant,
                (int)MessageType.PPT_RESPONSE_PREVIOUS_PAGE,
                data));
    }

    /// <summary>
    /// 下一页
    /// </summary>
    /// <param name="client"></param>
    /// <param name="message"></param>
    private void OnRequestNextPage(ICommunicationClient client, Message<MessageContent<object>, object> message)
    {
        ChangeSlideResponseResult data = ChangeSlide(PptAssistantManager.TryNextPage);
        client.Send(
            message.MakeResponse<ChangeSlideResponseResult>((int)SubprotocolType.PptAssistant,
                (int)MessageType.PPT_RESPONSE_NEXT_PAGE,
                data));
    }

    private void OnRequestGotoSlide(ICommunicationClient client, Message<MessageContent<ChangeSlideRequestData>, ChangeSlideRequestData> message)
    {
        // A missing body is answered with code 2004 without touching PowerPoint.
        if (message.Body == null)
        {
            client.Send(
                message.MakeResponse<ChangeSlideResponseResult>(
                    (int)SubprotocolType.PptAssistant,
                    (int)MessageType.PPT_RESPONSE_GOTO_SLIDE,
                    new ChangeSlideResponseResult
                    {
                        Code = 2004,
                        Message = "Request Params Illegal. "
                    }));
            return;
        }
        
        // The lambda defers the call so ChangeSlide can prepare the windows before the requested
        // page is read and applied.
        ChangeSlideResponseResult data = ChangeSlide(() => PptAssistantManager.TryOnGotoSlide(message.Body.CurrentPage));
        client.Send(
            message.MakeResponse<ChangeSlideResponseResult>((int)SubprotocolType.PptAssistant,
                (int)MessageType.PPT_RESPONSE_GOTO_SLIDE,
                data));
    }

    #endregion
    /// <summary>
    /// 接收到通知结果
    /// </summary>
    /// <param name="client"></param>
    /// <param name="message"></param>
    private void OnReceivedNotifyResult(ICommunicationClient client, Message<MessageContent<object>, object> message)
    {
        // Only logs the whole serialized message; no reply is sent.
        Log.Info($"[PPT助手] 接收到通知结果：{JsonConvert.SerializeObject(message)}");
    }

    /// <summary>
    /// 通知PPT状态发生变化
    /// </summary>
    private void NotifyPptStatusChanged(string tag)
    {
        // With no PowerPoint info, this sends a null info and status Unavailable, so mobile
        // clients still learn that PowerPoint went away.
        PptFileInfo fileInfo = GetPptFileInfo(out var status);

        PptStatusInfoData data = new PptStatusInfoData()
        {
            PptFileInfo = fileInfo,
            Status = (int)status
        };
        _logger.Info("通知移动端PPT文件信息" + JsonConvert.SerializeObject(data),tag);
        // The notification is broadcast to every client of type MOBILE and does not wait for any
        // request.
        Container.Current.Get<IClientManager>().GetClients().Where(x => x.Type == ClientType.MOBILE).ForEach(client =>
        {
            client.CommunicationClient.Send(
                (int)SubprotocolType.PptAssistant,
                (int)MessageType.PPT_NOTIFY_PPT_STATUS_CHANGED,
                data,
                false);
        });
    }

#region PPT事件

    private void OnSlideShowBegin(object sender, EventArgs e)
    {
        NotifyPptStatusChanged(nameof(OnSlideShowBegin));
    }

    private void OnCloseFinal(object sender, EventArgs e)
    {
        Container.Current.Get<IConnectionWindowManager>().MinimizeConnectionWindow();
        NotifyPptStatusChanged(nameof(OnCloseFinal));
    }

    private void OnSlideShowEnd(object sender, EventArgs e)
    {
        Container.Current.Get<IConnectionWindowManager>().MinimizeConnectionWindow();
        NotifyPptStatusChanged(nameof(OnSlideShowEnd));
    }

    private void OnSlideShowSlideChanged(object sender, SlideShowSlideChangedEventArgs e)
    {
        NotifyPptStatusChanged(nameof(OnSlideShowSlideChanged));
    }

    private void OnChangeQrCodeControlWindowVisibility(object sender, EventArgs e)
    {
        // Toggles the connection window; the usage event is reported only when the window is being
        // shown.
        if (Container.Current.Get<IConnectionWindowManager>().IsConnectionWindowShowing)
        {
            Container.Current.Get<IConnectionWindowManager>().MinimizeConnectionWindow();
        }
        else
        {
            Container.Current.Get<IConnectionWindowManager>().ShowConnectionWindow();
            PptReporter.ReportEvent(EventIds.SIAStartPPTBottomRegion);
        }
    }

#endregion

    /// <summary>
    /// 切页
    /// </summary>
    /// <param name="func"></param>
    /// <returns></returns>
    private ChangeSlideResponseResult ChangeSlide(Func<PowerPointCallResult> func)
    {
        // The null-conditional call skips the foreground step when no command is set.
        PptAssistantCommands.SetCurrentSlideShowWindowForeground?.Execute(null);
        // The connection window is minimized before the page changes.
        Container.Current.Get<IConnectionWindowManager>().MinimizeConnectionWindow();
        ChangeSlideResponseResult data = new ChangeSlideResponseResult();
        PowerPointCallResult result = func();
        if (result.Success)
        {
            // Page info is read again after a successful move. For example, TryNextPage succeeding
            // with CurrentSlideIndex 5 and SlideCount 12 yields CurrentPage 5, TotalPage 12 and
            // Code 0, which is Success.
            if (PptAssistantManager.TryGetPowerPointInfo(out PowerPointInfo ppt) && ppt != null)
            {
                data.CurrentPage = ppt.CurrentSlideIndex;
                data.TotalPage = ppt.SlideCount;
            }
            else
            {
                // The move succeeded but the page numbers could not be read, so the reply reports
                // ServiceNotInitialize instead of stale pages.
                data.Code = (int)PowerPointCallResultCode.ServiceNotInitialize;
                data.Message = "无法获取到PPT页面信息！";
            }
        }
        else
        {
            // On failure, the call's own code and message pass through, and the page fields stay
            // 0.
            data.Code = result.Code;
            data.Message = result.Message;
        }
        return data;
    }
#region 辅助方法

    /// <summary>
    /// PptInfo信息转换为PptFileInfo信息
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    private PptFileInfo GetPptFileInfo(out PowerPointStatus status)
    {
        // Unavailable is the default, so callers get it with a null result whenever PowerPoint
        // info cannot be read.
        status = PowerPointStatus.Unavailable;
        if (PptAssistantManager.TryGetPowerPointInfo(out PowerPointInfo info) && info != null)
        {
            status = info.PowerPointStatus;
            // A null title becomes an empty string, so the JSON title field is never null.
            return new PptFileInfo()
            {
                CurrentPage = info.CurrentSlideIndex,
                TotalPage = info.SlideCount,
                Title = info.PptTitle ?? string.Empty,
                Type = (int)info.PowerPointType
            };
        }
        return null;
    }
#endregion

}

#region 请求/响应 数据模型

/// <summary>
/// 响应的基础数据模型
/// </summary>
[JsonObject]
public class ResponseData
{
    /// <summary>
    /// 状态码
    /// </summary>
    [JsonProperty("code")]
    public int Code { get; set; }

    /// <summary>
    /// 响应信息
    /// </summary>
    [JsonProperty("message")]
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// 响应打开/切换文档的结果
/// </summary>
[JsonObject]
public class ChangeSlideResponseResult : ResponseData
{
    /// <summary>
    /// 总页数 
    /// </summary>
    [JsonProperty("totalPage")]
    public int TotalPage { get; set; }

    /// <summary>
    /// 当前页
    /// </summary>
    [JsonProperty("currentPage")]
    public int CurrentPage { get; set; }
}

/// <summary>
/// The reply to the protocol version request, serialized with the keys protocol and disable.
/// </summary>
[JsonObject]
public class PptProtocolVersionResponseData
{
    /// <summary>
    /// 协议版本
    /// </summary>
    [JsonProperty("protocol")]
    public int Protocol { get; set; }

    /// <summary>
    /// 是否禁用
    /// </summary>
    [JsonProperty("disable")]
    public bool Disable { get; set; }
}

/// <summary>
/// The status payload for both the info reply and the change notification; the inherited code and
/// message keep their defaults of 0 and empty.
/// </summary>
[JsonObject]
class PptStatusInfoData : ResponseData
{
    /// <summary>
    /// Null when no PowerPoint info was available.
    /// </summary>
    [JsonProperty("info")]
    public PptFileInfo? PptFileInfo { get; set; }

    [JsonProperty("status")]
    public int Status { get; set; }
}
/// <summary>
///  目前仅仅使用type 和 页数信息
///  Type 为文件类型，见 PowerPointType 定义
/// </summary>
[JsonObject]
class PptFileInfo
{
    /// <summary>
    /// 总页数
    /// </summary>
    [JsonProperty("totalPage")]
    public int TotalPage { get; set; }

    /// <summary>
    /// 当前页
    /// </summary>
    [JsonProperty("currentPage")]
    public int CurrentPage { get; set; }

    /// <summary>
    /// PPT类型
    /// </summary>
    [JsonProperty("type")]
    public int Type { get; set; }

    /// <summary>
    /// PPT标题
    /// </summary>
    [JsonProperty("title")]
    public string Title { get; set; } = string.Empty;
}

#endregion

#region 请求数据

/// <summary>
/// 请求的切换页面的数据
/// </summary>
[JsonObject]
public class ChangeSlideRequestData
{
    /// <summary>
    /// 当前页
    /// </summary>
    [JsonProperty("currentPage")]
    public int CurrentPage { get; set; }
}

#endregion
