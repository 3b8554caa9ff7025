using Newtonsoft.Json.Linq;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.Foundation.EsDataCollection;

namespace Sytazo.IxvaVex.Tests.Foundation;

[Collection(FoundationCollection.Name)]
public class TelemetryTests
{
    private readonly FoundationFixture fixture;

    public TelemetryTests(FoundationFixture fixture)
    {
        this.fixture = fixture;
        fixture.PublishTestServices();
    }

    [Fact]
    public async Task AnEventReachesTheSinkWithTheCommonProperties()
    {
        var collection = new InfoCollection();

        collection.ReportEventImmediately("Test_Event", new Dictionary<string, object> { ["count"] = 3 });

        var batch = await FoundationFixture.WaitForAsync(() => fixture.Host.RequestsTo("/api/v1/events")
            .Select(r => JObject.Parse(r.BodyText)).FirstOrDefault(b => b["events"]![0]!["event_id"]!.Value<string>() == "Test_Event"));
        var properties = batch["events"]![0]!["properties"]!;
        Assert.Equal(FridayConfig.FridayKey, batch["app_id"]!.Value<string>());
        Assert.Equal(SIA.AppInfo.Version, properties["app_version"]!.Value<string>());
        Assert.Equal(Device.DeviceCodeMd5, properties["device_mac_id"]!.Value<string>());
        Assert.Equal(Device.DeviceCodeMd5, properties["$tid"]!.Value<string>());
        Assert.Equal("0", properties["IsIWB"]!.Value<string>());
        Assert.NotNull(properties["channel_name"]);
        Assert.Equal(3, properties["count"]!.Value<int>());
    }

    [Fact]
    public async Task BusinessAndDiagnosisReportsReachTheEsSinkWithTheCommonFields()
    {
        var collection = new Sytazo.IxvaVex.Foundation.EsDataCollection.EsDataCollection();
        var tag = Guid.NewGuid().ToString("N");

        collection.Business.Report(tag, new InvalidOperationException("boom"), "upload failed");
        collection.Diagnosis.Report(tag, "Probe", "diagnosis message");

        var entries = await FoundationFixture.WaitForAsync(() =>
        {
            var found = fixture.Host.RequestsTo("/grail/api/report/raw")
                .SelectMany(r => JArray.Parse(r.BodyText).Select(e => (Request: r, Entry: (JObject)e)))
                .Where(x => x.Entry["type1"]?.Value<string>() == tag).ToList();
            return found.Count == 2 ? found : null;
        });

        foreach (var (request, entry) in entries)
        {
            Assert.Equal("IxvaVex", request.Headers["X-Data-Id"]);
            Assert.Equal(SIA.AppInfo.Version, entry["version"]!.Value<string>());
            Assert.Equal(Device.DeviceCodeMd5, entry["mid"]!.Value<string>());
            Assert.False(string.IsNullOrEmpty(entry["sid"]!.Value<string>()));
        }

        var business = entries.Single(e => e.Entry["category"]!.Value<string>() == "Analysis").Entry;
        Assert.Equal("Business", business["category1"]!.Value<string>());
        Assert.Equal("User", business["category2"]!.Value<string>());
        Assert.Equal("InvalidOperationException", business["type5"]!.Value<string>());
        Assert.Equal((long)Api.EsDataCollection.ErrorLevel.Error, business["priority"]!.Value<long>());
        var diagnosis = entries.Single(e => e.Entry["category"]!.Value<string>() == "Diagnosis").Entry;
        Assert.Equal("Probe", diagnosis["type2"]!.Value<string>());
        Assert.Equal("diagnosis message", diagnosis["message"]!.Value<string>());
    }

    [Fact]
    public async Task AFailingEsSinkIsReportedAsFalseNotThrown()
    {
        var reporter = new EsLogReporter();
        try
        {
            fixture.Host.EsReportStatus = 500;
            Assert.False(await reporter.ReportLogAsync(new LogData { Message = "server error" }));

            fixture.Repo.SetValue("EsReport.Url", "http://127.0.0.1:1/grail/api/report/raw");
            Assert.False(await reporter.ReportLogAsync(new LogData { Message = "no server" }));
        }
        finally
        {
            fixture.Host.EsReportStatus = 200;
            fixture.Repo.SetValue("EsReport.Url", fixture.Host.Address + "/grail/api/report/raw");
        }

        Assert.True(await reporter.ReportLogAsync(new LogData { Message = "accepted" }));
    }
}
