using System.Collections.Concurrent;
using Sytazo.Configurations;
using Sytazo.IxvaVex.Api;
using Sytazo.Net.WebServices.EventReport;

namespace Sytazo.IxvaVex.Tests.Communication;

/// <summary>
/// What the Foundation tasks publish in SIA, as far as 008, 011, 015 and 006 read it.
/// </summary>
public static class TestSia
{
    public static void Set(IAppConfigurator configs, string folder, TestCollection collection)
    {
        SIA.SetAppConfigurator(configs);
        SIA.SetSIAPath(new TestPath(folder));
        SIA.SetCollection(collection);
    }

    private class TestPath(string folder) : IAppPath
    {
        public string ApplicationDataFolder => folder;
        public string ApplicationStartupPath => folder;
        public string AppdataDependencyFolder => folder;
        public string GetTempFolder() => folder;
        public string GetConfigFilePath() => folder;
    }
}

/// <summary>
/// Records the events reported, with their parameters where given.
/// </summary>
public class TestCollection : IInfoCollection, IEventReporter
{
    public ConcurrentQueue<(string Id, IDictionary<string, object>? Params)> Events { get; } = new();

    public void ReportEvent(string eventId) => Events.Enqueue((eventId, null));
    public Task CacheDataAsync() => Task.CompletedTask;
    public void FeedBack(string title, string content, string phone, IList<string> attachments, Action<bool> sentAction) { }
    public void ReportEvent<T>(string eventId, T eventValue) where T : struct => Events.Enqueue((eventId, null));
    public void ReportEvent(string eventId, string eventValue) => Events.Enqueue((eventId, null));
    public void ReportEvent(string eventId, IDictionary<string, object> eventParams) => Events.Enqueue((eventId, eventParams));
    public void ReportEventImmediately(string eventId) => Events.Enqueue((eventId, null));
    public void ReportEventImmediately<T>(string eventId, T eventValue) where T : struct => Events.Enqueue((eventId, null));
    public void ReportEventImmediately(string eventId, string eventValue) => Events.Enqueue((eventId, null));
    public void ReportEventImmediately(string eventId, IDictionary<string, object> eventParams) => Events.Enqueue((eventId, eventParams));
}
