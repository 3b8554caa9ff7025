/*
 * Creates the app's event reporter. Inner or test environments get the test key and immediate
 * sending, and all other runs get the main key. The reporter is injected into EventReportAction,
 * so static ReportEvent calls reach it.
 */
using Sytazo.Diagnostics.Applications;
using Sytazo.Net.WebServices.EventReport;
using Sytazo.IxvaVex.Api.SIA;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 上报事件的工厂类，初始化以及获取上报事件的实例 <see cref="EventReporter"/>
/// </summary>
internal class EventReporterBuilder
{
    /// <summary>
    /// 获取事件上报实例实例
    /// </summary>
    public static SiaAssistantEventReporter GetEventReporter()
    {
        var isReportImmediately = false;

        var key = FridayConfig.FridayKey;
        if (DeviceEnvironmentHelper.IsInnerOrTestEnvironment())
        {
            key = FridayConfig.FridayTestKey;
            isReportImmediately = true;
        }
        else
        {
            key = FridayConfig.FridayKey;
        }

        // The report URL is set before the reporter is constructed, because the constructor
        // already starts flushing cached data.
        EventReporter.ReportUrl = AppConfigurator.Of<EventReportConfiguration>().Url;
        var eventReporter = new SiaAssistantEventReporter(key, new EventCommonPropertiesProvider())
        {
            IsReportImmediately = isReportImmediately
        };

        //注入事件上报能力
        EventReportAction.Inject((eventId, parameter) => { eventReporter.ReportEvent(eventId, parameter); });
        return eventReporter;
    }
}
