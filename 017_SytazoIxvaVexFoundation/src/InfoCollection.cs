/*
 * Implements both the info-collection and the event-reporting interfaces by forwarding calls.
 * Events go to a reporter built by EventReporterBuilder, and feedback goes to a FeedbackHandler.
 * The constructor also schedules a flush of cached events twenty seconds later, and nothing waits
 * for that flush.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sytazo.Net.WebServices.EventReport;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation.Feedback;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 服务实现（粗糙的封装）
/// 收集信息，上报事件
/// </summary>
internal class InfoCollection : IInfoCollection, IEventReporter
{
    private readonly EventReporter _eventReporter;
    private readonly FeedbackHandler _feedbackHandler;

    public InfoCollection()
    {
        // Building the reporter also injects it into EventReportAction. Creating a second
        // InfoCollection therefore sends later static reports to the newer reporter.
        _eventReporter = EventReporterBuilder.GetEventReporter();
        _feedbackHandler = new FeedbackHandler();

        //早点进行一次上报
        Task.Delay(TimeSpan.FromSeconds(20)).ContinueWith(_ => _eventReporter.FlushCacheDataAsync()).ConfigureAwait(false);
    }

    /// <summary>
    /// Awaits the reporter's own caching of pending events.
    /// </summary>
    public async Task CacheDataAsync()
    {
        await _eventReporter.CacheDataAsync();
    }

    public void FeedBack(string title, string content, string phone, IList<string> attachments,
        Action<bool> sentAction)
    {
        _feedbackHandler.FeedBack(title, content, phone, attachments, sentAction);
    }

    /// <summary>
    /// The field holds a SiaAssistantEventReporter, so every ReportEvent overload runs its
    /// overrides. These send at once when IsReportImmediately is set and queue the event otherwise.
    /// </summary>
    public void ReportEvent(string eventId)
    {
        _eventReporter.ReportEvent(eventId);
    }

    public void ReportEvent<T>(string eventId, T eventValue) where T : struct
    {
        _eventReporter.ReportEvent(eventId, eventValue);
    }

    public void ReportEvent(string eventId, string eventValue)
    {
        _eventReporter.ReportEvent(eventId, eventValue);
    }

    public void ReportEvent(string eventId, IDictionary<string, object> eventParams)
    {
        _eventReporter.ReportEvent(eventId, eventParams);
    }

    /// <summary>
    /// The immediate overloads always send at once, whatever IsReportImmediately is set to.
    /// </summary>
    public void ReportEventImmediately(string eventId)
    {
        _eventReporter.ReportEventImmediately(eventId);
    }

    public void ReportEventImmediately<T>(string eventId, T eventValue) where T : struct
    {
        _eventReporter.ReportEventImmediately(eventId, eventValue);
    }

    public void ReportEventImmediately(string eventId, string eventValue)
    {
        _eventReporter.ReportEventImmediately(eventId, eventValue);
    }

    public void ReportEventImmediately(string eventId, IDictionary<string, object> eventParams)
    {
        _eventReporter.ReportEventImmediately(eventId, eventParams);
    }
}
