using System.IO.Compression;
using Sytazo.Configurations.Core;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.Foundation.Feedback;
using Sytazo.IxvaVex.Foundation.Properties;
using Sytazo.IxvaVex.Foundation.Web.PcModuleCheck;

namespace Sytazo.IxvaVex.Tests.Foundation;

[Collection(FoundationCollection.Name)]
public class CloudServiceTests
{
    private readonly FoundationFixture fixture;

    public CloudServiceTests(FoundationFixture fixture)
    {
        this.fixture = fixture;
        fixture.PublishTestServices();
    }

    [Fact]
    public async Task ACloudGetCarriesTheCommonHeadersAndAnErrorEnvelopeBecomesItsMessage()
    {
        fixture.Host.HotQuestionsError = "Too many requests, try again later";
        try
        {
            var response = await SiaWebServiceFactory.ServiceWithoutToken.GetAsync<GetHotUserQuestionResponse>(new GetHotUserQuestionRequest());
            Response result = response;

            Assert.False(result.Success);
            Assert.True(result.IsNetworkOK);
            Assert.Equal((int)CloudResponseCode.ServerBusy, result.ErrorCode);
            Assert.Equal("Too many requests, try again later", result.Message);
            var request = fixture.Host.RequestsTo("/api/v1/feedback/hot-questions").Last();
            Assert.Equal(SIA.AppInfo.ProductName, request.Headers["x-auth-app"]);
            Assert.True(long.TryParse(request.Headers["x-auth-timestamp"], out _));
            Assert.Equal(SIA.AppInfo.Version, request.Cookies["client_version"]);
            Assert.Equal(SIA.AppInfo.ProductName, request.Cookies["x-auth-app"]);
        }
        finally
        {
            fixture.Host.HotQuestionsError = null;
        }

        var questions = await SiaWebServiceFactory.ServiceWithoutToken.GetAsync<GetHotUserQuestionResponse>(new GetHotUserQuestionRequest());
        Assert.True(questions.Success);
        Assert.Equal(4, questions.HotHelpers.Count);
    }

    [Fact]
    public async Task TheLogUploadGetsAPolicyThenStoresTheZipWithTheSettingsFileAndAppendsItsUrl()
    {
        var logFolder = Directory.CreateDirectory(Path.Combine(fixture.AppPath.ApplicationDataFolder, "Log")).FullName;
        await File.WriteAllTextAsync(Path.Combine(logFolder, "upload-probe.log"), "probe");
        // The program's own company and product name, and its settings file where Program reads it.
        SIA.SetAppInfo(new AppInfo(typeof(Sytazo.IxvaVex.Program).Assembly));
        var configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(fixture.Root, "Roaming")).FullName);
        string content;
        try
        {
            ConfigurationFactory.FromFile(ConfigUtils.GetConfigFilePath()).SetValue("Probe.Key", "probe-value");
            content = await LogFileHandler.AttachLogFile("feedback text");
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            fixture.PublishTestServices();
        }

        var key = fixture.Host.StoredFiles.Keys.Single(k => k.StartsWith("SIA_LOG_", StringComparison.Ordinal));
        Assert.Equal($"feedback text\r\nLogAttachmentFile: {fixture.Host.Address}/cstore/files/{Uri.EscapeDataString(key)}\r\n", content);
        Assert.Contains("\"temporary\":true", fixture.Host.RequestsTo("/api/v2/upload/attachment/public/policy").Last().BodyText);
        Assert.Equal("loopback", fixture.Host.RequestsTo("/cstore/upload").Last().Headers["x-store-meta"]);
        using var zip = new ZipArchive(new MemoryStream(fixture.Host.StoredFiles[key]));
        Assert.Contains(zip.Entries, e => e.Name == "upload-probe.log");
        using var settings = new StreamReader(zip.Entries.Single(e => e.Name == "config.fkv").Open());
        Assert.Equal("Probe.Key=probe-value", settings.ReadToEnd().Trim());
    }

    [Fact]
    public async Task TheModuleCheckAnswersPerToken()
    {
        fixture.Host.EntitledTokens.Add("entitled-token");

        var entitled = await new ModuleUsageService("entitled-token").CheckPcModuleEnableAsync("norvavanScreenPerceptionEntrance", "norvavanScreenPerceptionDeviceEntrance");
        var other = await new ModuleUsageService("other-token").CheckPcModuleEnableAsync("norvavanScreenPerceptionEntrance");

        Assert.True(entitled.Success);
        Assert.True(entitled.EntryCollection.NorvavanScreenPerceptionEntrance.IsEnabled);
        Assert.True(other.Success);
        Assert.False(other.EntryCollection.NorvavanScreenPerceptionEntrance.IsEnabled);
        var request = fixture.Host.RequestsTo("/api/v1/pcmodule/check").First(r => r.Headers["token"] == "entitled-token");
        Assert.Equal("norvavanScreenPerceptionEntrance,norvavanScreenPerceptionDeviceEntrance", request.Query["modules"]);
        Assert.Equal("entitled-token", request.Cookies["x-auth-token"]);
        Assert.Equal("IxvaVex", request.Headers["x-auth-app"]);
    }
}
