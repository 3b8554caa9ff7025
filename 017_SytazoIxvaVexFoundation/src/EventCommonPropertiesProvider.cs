/*
 * Adapts SiaAssistantPropertiesProvider to the reporting library's common-properties interface.
 * Building returns the provider's cached dictionary, and filtering returns its input unchanged.
 */
using System.Collections.Generic;
using Sytazo.Net.WebServices.EventReport;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 属性提供类
/// </summary>
internal class EventCommonPropertiesProvider : IEventCommonPropertiesProvider
{
    private SiaAssistantPropertiesProvider SiaAssistantPropertiesProvider { get;  }

    public EventCommonPropertiesProvider()
    {
        SiaAssistantPropertiesProvider = new SiaAssistantPropertiesProvider();
    }

    /// <summary>
    ///  构建通用属性
    /// </summary>
    public IDictionary<string, object> BuildCommonProperties()
    {
        // Each call returns the same dictionary instance, because the inner provider builds it
        // only once.
        return SiaAssistantPropertiesProvider.GetCurrentCommonProperties();
    }

    /// <summary>
    ///  过滤 <see param="commonProperties" /> 中一些没有用的属性
    /// </summary>
    public IDictionary<string, object> FilterCommonProperties(IDictionary<string, object> commonProperties)
    {
        return commonProperties;
    }
}
