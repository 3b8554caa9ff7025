/*
 * Builds the JSON body that registers a service and the topics it exposes. UdiRegisterApiInfo
 * holds the group, version, service name and an item list, and its ToJObject writes these as
 * top-level keys plus an "apis" array filled by calling each item's ToJObject in list order. Each
 * item writes its link and topic and three nested objects, get, notify and set, each with an
 * enabled flag and a permission number.
 */
using Newtonsoft.Json.Linq;

namespace Sytazo.Udi.Service;

public class UdiRegisterApiInfo
{
    public UdiRegisterApiInfo(List<UdiRegisterApiItem> apis)
    {
        Apis = apis;
    }

    public List<UdiRegisterApiItem> Apis { get; }

    public int Group { get; set; } = 0;

    public int Version { get; set; } = 2;

    public string ServiceName { get; set; } = string.Empty;

    public JObject ToJObject()
    {
        // "group" and "version" come from lowercasing the property names, but "serviceName" is
        // spelled out because lowercasing would give "servicename".
        var jObject = new JObject
        {
            [nameof(Group).ToLower()] = Group,
            [nameof(Version).ToLower()] = Version,
            ["serviceName"] = ServiceName
        };
        var arr = new JArray();
        foreach (var api in Apis)
        {
            arr.Add(api.ToJObject());
        }

        // An empty list still writes "apis" as an empty array.
        jObject[nameof(Apis).ToLower()] = arr;
        return jObject;
    }
}

public class UdiRegisterApiItem
{
    public string Link { get; set; } = string.Empty;

    public required string Topic { get; set; }

    public bool GetEnabled { get; set; } = false;

    public int GetPermission { get; set; } = 0;

    public bool NotifyEnabled { get; set; } = false;

    public int NotifyPermission { get; set; } = 0;

    public bool SetEnabled { get; set; } = false;

    public int SetPermission { get; set; } = 0;

    public JObject ToJObject()
    {
        var jObject = new JObject
        {
            ["link"] = Link,
            ["topic"] = Topic,
            ["get"] = new JObject
            {
                ["enabled"] = GetEnabled,
                ["permission"] = GetPermission
            },
            ["notify"] = new JObject
            {
                ["enabled"] = NotifyEnabled,
                ["permission"] = NotifyPermission
            },
            ["set"] = new JObject
            {
                ["enabled"] = SetEnabled,
                ["permission"] = SetPermission
            },
        };

        return jObject;
    }
}
