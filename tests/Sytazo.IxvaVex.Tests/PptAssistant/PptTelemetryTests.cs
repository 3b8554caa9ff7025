using System.Security.Cryptography;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.PptAssistant;
using Sytazo.IxvaVex.PptAssistant.PptService;
using Sytazo.IxvaVex.Tests.Communication;
using Sytazo.IxvaVex.Tests.Foundation;

namespace Sytazo.IxvaVex.Tests.PptAssistant;

// SIA.Collection is process-wide: these run in the collection that runs alone.
[Collection(FoundationCollection.Name)]
public class PptTelemetryTests
{
    [Fact]
    public void EventsCarryWhetherTheShowIsOfficeOrWpsAndItsVersion()
    {
        var previous = SIA.Collection;
        var collection = new TestCollection();
        SIA.SetCollection(collection);
        try
        {
            PptVersionManager.UpdatePptApplicationInfo(@"C:\Program Files\Kingsoft\WPS Office\11.2.0.11537\office6", "11.0");
            PptReporter.ReportEvent(" PPT_ShowBegin ");
            PptVersionManager.UpdatePptApplicationInfo(@"C:\Program Files\Microsoft Office\root\Office15", "15.0");
            PptReporter.ReportEvent(EventIds.SIAStartPPTBottomRegion, new Dictionary<string, object> { ["office_or_wps"] = "caller" });
        }
        finally
        {
            SIA.SetCollection(previous);
        }

        var events = collection.Events.ToArray();
        var (wpsId, wps) = events[0];
        Assert.Equal("PPT_ShowBegin", wpsId);
        Assert.Equal("wps", wps!["office_or_wps"]);
        Assert.Equal("11.2.0.11537", wps!["office_version"]);
        var (_, office) = events[1];
        Assert.Equal("office", office!["office_or_wps"]);
        Assert.Equal("Office2013", office!["office_version"]);
    }

    [Fact]
    public void ThePresentationHashIsCachedForWhenTheFileIsGone()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("ppt-cache").FullName, "deck.pptx");
        File.WriteAllText(file, "slides");
        var expected = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();

        Assert.Equal(expected, SlideCacheService.GetAndCachePptFileMd5(file));
        File.Delete(file);
        Assert.Equal(expected, SlideCacheService.GetAndCachePptFileMd5(file));
        Assert.Null(SlideCacheService.GetAndCachePptFileMd5(file + ".missing"));
    }
}
