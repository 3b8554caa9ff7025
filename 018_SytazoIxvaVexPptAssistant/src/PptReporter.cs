/*
 * Sends telemetry events immediately unless reporting is switched off, after stamping every
 * property set with the host software type and version.
 */
using Sytazo.IxvaVex.Api;
using System.Collections.Generic;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PPT 现场打点工具
/// </summary>
public static class PptReporter
{
    /// <summary>
    /// 过滤 PPT 现场打点的公共属性，添加算子公共属性
    /// </summary>
    /// <param name="commonProperties"></param>
    /// <returns></returns>
    private static IDictionary<string, object> FilterCommonProperties(IDictionary<string, object> commonProperties)
    {
        if (commonProperties == null)
        {
            commonProperties = new Dictionary<string, object>();
        }
        // Writes into the caller's dictionary and overwrites any existing values under these two
        // keys. The software type reads as empty before UpdatePptApplicationInfo has run, and the
        // version reads as Unknown.
        commonProperties["office_or_wps"] = PptVersionManager.SoftWareType ?? string.Empty;
        commonProperties["office_version"] = PptVersionManager.Version;
        return commonProperties;
    }

    /// <summary>
    /// 发送现场打点。
    /// </summary>
    /// <param name="eventId"></param>
    public static void ReportEvent(string eventId)
    {
        ReportEvent(eventId, null);
    }

    /// <summary>
    /// 发送现场打点。
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="properties"></param>
    public static void ReportEvent(string eventId, IDictionary<string, object> properties)
    {
        if (SiaEntry.IsEventReportDisabled)
        {
            return;
        }
        // The event id is trimmed here, so a null id throws.
        SIA.Collection.ReportEventImmediately(eventId.Trim(), FilterCommonProperties(properties));
    }
}
