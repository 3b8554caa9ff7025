using System;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 上报事件桥接类
/// </summary>
public static class EventReportAction
{
    /// <summary>
    /// 实际 上报事件的Action
    /// </summary>
    [CanBeNull]
    private static Action<string, string> _reportEvent;

    /// <summary>
    /// 注入具体的上报实现，之后调用 ReportEvent 即开始上报
    /// </summary>
    public static void Inject(Action<string, string> reportEvent)
    {
        // Whichever Inject call comes last wins. Each reporter built by EventReporterBuilder
        // replaces the previous one.
        _reportEvent = reportEvent;
    }

    /// <summary>
    /// 上报事件接口
    /// </summary>
    public static void ReportEvent(string eventId, string parameter)
    {
        // Events sent before Inject is called are dropped without any error.
        _reportEvent?.Invoke(eventId, parameter);
    }
}
