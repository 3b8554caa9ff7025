/*
 * Extends the library EventReporter. When IsReportImmediately is set, each ReportEvent overload is
 * sent through its ReportEventImmediately counterpart instead of the queued base path. In debug
 * runs, the property names in dictionary parameters are checked before sending, and an invalid
 * name throws so the event is not sent.
 */
using System.Collections.Generic;
using Sytazo.ComponentModel;
using Sytazo.Net.WebServices.EventReport;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 事件上报实现，可设置为立即上报
/// </summary>
internal class SiaAssistantEventReporter : EventReporter
{
    /// <summary>
    /// 是否立即上报
    /// </summary>
    public bool IsReportImmediately { get; set; }

    public SiaAssistantEventReporter(string fridayAppId, IEventCommonPropertiesProvider commonPropertiesProvider)
        : base(fridayAppId, commonPropertiesProvider)
    {
        // The flush is started without being awaited. It starts before an object initializer has
        // set IsReportImmediately.
        base.FlushCacheDataAsync();
    }

    public override void ReportEvent(string eventId)
    {
        if (IsReportImmediately)
        {
            // Sends through this class's immediate override, so queued and immediate requests
            // share one sending path.
            ReportEventImmediately(eventId);
            return;
        }

        base.ReportEvent(eventId);
    }

    public override void ReportEvent(string eventId, string eventValue)
    {
        if (IsReportImmediately)
        {
            ReportEventImmediately(eventId, eventValue);
            return;
        }

        base.ReportEvent(eventId, eventValue);
    }

    public override void ReportEvent<T>(string eventId, T eventValue)
    {
        if (IsReportImmediately)
        {
            ReportEventImmediately(eventId, eventValue);
            return;
        }

        base.ReportEvent(eventId, eventValue);
    }

    /// <summary>
    /// The immediate overrides that take no dictionary only pass the call on to the base class.
    /// </summary>
    public override void ReportEventImmediately(string eventId)
    {
        base.ReportEventImmediately(eventId);
    }

    public override void ReportEventImmediately(string eventId, string eventValue)
    {
        base.ReportEventImmediately(eventId, eventValue);
    }

    public override void ReportEventImmediately<T>(string eventId, T eventValue)
    {
        base.ReportEventImmediately(eventId, eventValue);
    }

    public override void ReportEvent(string eventId, IDictionary<string, object> eventParams)
    {
        if (IsReportImmediately)
        {
            ReportEventImmediately(eventId, eventParams);
            return;
        }

        // The dictionary check comes after the redirect. An immediate send is therefore checked
        // once, inside ReportEventImmediately.
        if (DebuggingProperties.IsDebug)
        {
            EventReportChecker.CheckIsAnyInvalidPropertyName(eventParams);
        }

        base.ReportEvent(eventId, eventParams);
    }

    public override void ReportEventImmediately(string eventId, IDictionary<string, object> eventParams)
    {
        if (DebuggingProperties.IsDebug)
        {
            EventReportChecker.CheckIsAnyInvalidPropertyName(eventParams);
        }

        base.ReportEventImmediately(eventId, eventParams);
    }
}
