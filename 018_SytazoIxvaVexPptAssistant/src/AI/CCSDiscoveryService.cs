using TorleBex;
using TorleBex.Models;
using TorleBex.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Text;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.PptAssistant.AI;

/// <summary>
/// 表示一个优先使用来自常规对接服务发现的 CCS 服务的查找服务。
/// </summary>
public class CCSDiscoveryService : IDisposable
{
    /// <summary>
    /// AppId 为 NorvavanScreenPerception。
    /// </summary>
    private const string AppId = "NorvavanScreenPerception";

    /// <summary>
    /// ServiceId 为 NorvavanScreenPerception。
    /// </summary>
    private const string ServiceId = "NorvavanScreenPerception";

    /// <summary>
    /// Created in the constructor with this class's logger and released in Dispose.
    /// </summary>
    private readonly VelsatecAiService _velsatecAiService;

    /// <summary>
    /// 表示 CCSDiscoveryService 使用的日志器。
    /// </summary>
    private readonly CCSDiscoveryServiceLogger _logger = new();

    /// <summary>
    /// 表示使用 C-Kit AI 的机型名字的列表。
    /// </summary>
    private readonly IReadOnlyList<string> _socNames = new[]
    {
        "RK3576",
    };

    public CCSDiscoveryService()
    {
        _velsatecAiService = new(_logger);

        // Every connection status change starts a fresh discovery.
        _velsatecAiService.ConnectionStatusChanged += OnConnectionStatusChanged;
    }

    /// <summary>
    /// 获取当前的 CCS 终结点集合。
    /// </summary>
    public IReadOnlyList<ActivationCCSInfo> Current { get; private set; }

    /// <summary>
    /// 异步查询 CCS 服务。
    /// </summary>
    public async Task<IReadOnlyList<ActivationCCSInfo>> DiscoverAsync()
    {
        GetServiceActivationStatusRequestParams requestParam = new GetServiceActivationStatusRequestParams()
        {
            AppId = AppId,
            ServiceId = ServiceId
        };
        var result = await _velsatecAiService.GetAllEffectiveCCSNodes(requestParam);
        var data = result.Data?.ToList();
        // Current stays null before the first discovery and whenever the result has no data, while
        // the return value falls back to an empty list.
        Current = data;
        return Current ?? new List<ActivationCCSInfo>();
    }

    /// <summary>
    /// 处理当连接状态发生变化时触发的事件。
    /// </summary>
    private void OnConnectionStatusChanged(object sender, VelsatecAiServiceConnectionStatusChangedEventArgs e)
    {
        // The task is discarded without waiting. If discoveries overlap, Current is set by
        // whichever finishes last.
        _=DiscoverAsync();
    }

    /// <summary>
    /// 表示释放 CCSDiscoveryService 已占用的资源。
    /// </summary>
    public void Dispose()
    {
        _velsatecAiService.Dispose();
    }
}

/// <summary>
/// Routes IVelsatecAiLogger calls to Sytazo.IO.Log, with the class name as the only tag.
/// </summary>
internal class CCSDiscoveryServiceLogger : IVelsatecAiLogger
{
    /// <summary>
    /// 用于跟踪日志的标签数组。
    /// </summary>
    private readonly string[] _tags = new string[]
    {
        nameof(CCSDiscoveryService),
    };

    /// <summary>
    /// 记录信息级别的日志。
    /// </summary>
    /// <param name="message">要记录的消息。</param>
    public void Info(string message)
    {
        // The tagged overload adds its own "Message: " prefix, so a line reads
        // "[CCSDiscoveryService] Message: Message: text".
        Info(_tags, $"Message: {message}");
    }

    /// <summary>
    /// 记录错误级别的日志。
    /// </summary>
    /// <param name="message">要记录的消息。</param>
    public void Error(string message)
    {
        Error(_tags, $"Message: {message}");
    }

    /// <summary>
    /// 记录错误级别的日志。
    /// </summary>
    /// <param name="message">要记录的消息。</param>
    /// <param name="exception">相关的异常。</param>
    public void Error(string message, Exception exception)
    {
        Error(_tags, $"Message: {message}", exception);
    }

    /// <summary>
    /// 记录信息级别的日志。
    /// </summary>
    /// <param name="tags">用于跟踪日志的标签数组。</param>
    /// <param name="message">要记录的消息。</param>
    public void Info(string[] tags, string message)
    {
        //use Log
        Sytazo.IO.Log.Info($"{GetTagsString(tags)}Message: {message}");


    }

    /// <summary>
    /// 记录错误级别的日志。
    /// </summary>
    /// <param name="tags">用于跟踪日志的标签数组。</param>
    /// <param name="message">要记录的消息。</param>
    public void Error(string[] tags, string message)
    {
        //use Log
        Sytazo.IO.Log.Error($"{GetTagsString(tags)}Message: {message}");
    }

    /// <summary>
    /// 记录错误级别的日志。
    /// </summary>
    /// <param name="tags">用于跟踪日志的标签数组。</param>
    /// <param name="message">要记录的消息。</param>
    /// <param name="exception">相关的异常。</param>
    public void Error(string[] tags, string message, Exception exception)
    {
        //use Log
        Sytazo.IO.Log.Error($"{GetTagsString(tags)}Message: {message}",exception);
    }

    /// <summary>
    /// Example: {"A","B"} gives "[A] [B] " with a trailing space; an empty array gives an empty
    /// string.
    /// </summary>
    private string GetTagsString(string[] tags)
    {
        var sb = new StringBuilder();

        if (tags.Length > 0)
        {
            foreach (string tag in tags)
            {
                sb.Append($"[{tag}] ");
            }
        }

        return sb.ToString();
    }
}
