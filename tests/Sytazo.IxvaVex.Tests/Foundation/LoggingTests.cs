using Sytazo.IO;
using Sytazo.IxvaVex.Foundation;

namespace Sytazo.IxvaVex.Tests.Foundation;

[Collection(FoundationCollection.Name)]
public class LoggingTests
{
    private readonly FoundationFixture fixture;

    public LoggingTests(FoundationFixture fixture)
    {
        this.fixture = fixture;
        fixture.PublishTestServices();
    }

    [Fact]
    public void ALogLineLandsInTheLogFolderInTheInfoFormat()
    {
        SIALoggerConfiguration.ConfigureLog();
        var probe = Guid.NewGuid().ToString("N");

        Log.Info($"probe {probe}");
        Log.Error($"failure {probe}", new InvalidOperationException("boom"));

        var text = string.Join("\n", Directory.GetFiles(Path.Combine(fixture.AppPath.ApplicationDataFolder, "Log")).Select(File.ReadAllText));
        Assert.Contains($"[{SIA.AppInfo.Version}]Info probe {probe}", text);
        Assert.Contains($"错误描述：  Error failure {probe} System.InvalidOperationException: boom", text);
    }
}
