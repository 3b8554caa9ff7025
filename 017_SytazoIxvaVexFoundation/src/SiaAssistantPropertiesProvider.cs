/*
 * Builds the common properties attached to reported events once per instance, under a lock. They
 * are the app version, the channel name, the hashed device code under two keys, and a hardware
 * flag of "1" or "0".
 */
using System.Collections.Generic;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
///  上报属性提供类
/// </summary>
internal class SiaAssistantPropertiesProvider
{
    private IDictionary<string, object> _currentCommonProperties;
    private readonly object LockHelper = new();

    public IDictionary<string, object> GetCurrentCommonProperties()
    {
        lock (this.LockHelper)
        {
            // ReSharper disable once ConvertIfStatementToNullCoalescingAssignment，以免低级C#不支持
            if (_currentCommonProperties == null)
            {
                // The dictionary is built on first request, so the MAC lookup and the channel file
                // reads happen only then. Callers share the same instance afterwards, so a change
                // made by one caller shows in later reports.
                _currentCommonProperties = BuildCommonProperties();
            }

            return _currentCommonProperties;
        }
    }

    private IDictionary<string, object> BuildCommonProperties()
    {
        return new Dictionary<string, object>(System.StringComparer.Ordinal)
        {
            { EventPropertyIds.AppVersion, AppInfo.Version },
            { EventPropertyIds.Channel, PackageChannelInfo.Name ?? string.Empty },
            { EventPropertyIds.DeviceMacId, Device.DeviceCodeMd5 },
            { EventPropertyIds.IsIwb, HardwareRecognizer.IsIwb ? "1" : "0" },
            { EventPropertyIds.Uid, Device.DeviceCodeMd5 }
        };
    }
}
