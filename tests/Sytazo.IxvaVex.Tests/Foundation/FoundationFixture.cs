using Sytazo.Configurations.Core;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation.Properties;
using Sytazo.IxvaVex.Hosts.Cloud;
using Sytazo.Net.WebServices.EventReport;

namespace Sytazo.IxvaVex.Tests.Foundation;

/// <summary>
/// Starts the cloud replacement and points the program's configuration at it (Cloud.EduHost,
/// EsReport.Url, EventReport.Url), with the program's folders under a temporary one.
/// </summary>
public sealed class FoundationFixture : IDisposable
{
    public FoundationFixture()
    {
        Host = new CloudHost();
        Host.Start();
        Root = Directory.CreateTempSubdirectory("foundation-tests").FullName;
        Repo = ConfigurationFactory.FromFile(Path.Combine(Root, "Configs", "IxvaVex.sconfig"));
        Repo.SetValue("Cloud.EduHost", Host.Address);
        Repo.SetValue("EsReport.Url", Host.Address + "/grail/api/report/raw");
        Repo.SetValue("EventReport.Url", Host.Address + "/api/v1/events");
        EventReporter.CacheFolder = Path.Combine(Root, "EventCache");
        PublishTestServices();
    }

    public CloudHost Host { get; }

    public string Root { get; }

    public FileConfigurationRepo Repo { get; }

    public IAppPath AppPath => new TempAppPath(Root);

    /// <summary>
    /// What EABasicInfoStartup publishes, with this test assembly as the program; every test
    /// starts from it.
    /// </summary>
    public void PublishTestServices()
    {
        SIA.SetAppInfo(new AppInfo(typeof(FoundationFixture).Assembly));
        SIA.SetSIAPath(AppPath);
        SIA.SetAppConfigurator(Repo.CreateAppConfigurator());
    }

    public static async Task<T> WaitForAsync<T>(Func<T?> probe) where T : class
    {
        for (var i = 0; i < 100; i++)
        {
            if (probe() is { } value)
            {
                return value;
            }

            await Task.Delay(50);
        }

        throw new TimeoutException("Nothing arrived at the cloud host.");
    }

    public void Dispose() => Host.Dispose();

    private sealed class TempAppPath(string root) : IAppPath
    {
        public string ApplicationDataFolder => Path.Combine(root, "AppData");

        public string ApplicationStartupPath => AppContext.BaseDirectory;

        public string AppdataDependencyFolder => Path.Combine(ApplicationDataFolder, "Dependency");

        public string GetTempFolder() => Directory.CreateDirectory(Path.Combine(root, "Temp")).FullName;

        public string GetConfigFilePath() => Path.Combine(root, "Configs");
    }
}

// The program's services are process-wide: this collection runs alone, after the others.
[CollectionDefinition(Name, DisableParallelization = true)]
public class FoundationCollection : ICollectionFixture<FoundationFixture>
{
    public const string Name = "Foundation";
}
