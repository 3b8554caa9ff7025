using dotnetCampus.ApplicationStartupManager;
using Sytazo.Cli;
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.Foundation.Update;
using Sytazo.IxvaVex.Utils.Logging;

namespace Sytazo.IxvaVex.Tests.Foundation;

[Collection(FoundationCollection.Name)]
public class FoundationStartupTests
{
    private readonly FoundationFixture fixture;

    public FoundationStartupTests(FoundationFixture fixture)
    {
        this.fixture = fixture;
        fixture.PublishTestServices();
    }

    [Fact]
    public async Task TheFoundationTasksPublishTheProgramsServices()
    {
        var errors = new List<Exception>();
        var exporter = new AssemblyMetadataExporter(new[] { typeof(FoundationContainerExporter).Assembly });
        var manager = new StartupManager(CommandLine.Parse(Array.Empty<string>()), fixture.Repo, ex =>
            {
                errors.Add(ex);
                return Task.CompletedTask;
            })
            .UseCriticalNodes("Foundation", "CoreUI", "UI", "AppReady", "StartupCompleted")
            // The guard and the updater start Windows programs and read HKLM: they run on Windows only.
            .AddStartupTaskMetadataCollector(() => exporter.ExportStartupTasks().Where(t => t.Name is not ("GuardStartup" or "AutoUpdaterStartup")));

        // EABasicInfoStartup puts the program's data (and LogStartup its log) under the roaming
        // folder, which this test moves into its own.
        var configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(fixture.Root, "Roaming"));
        try
        {
            await manager.Run();

            Assert.Empty(errors);
            Assert.NotNull(SIA.AppInfo);
            Assert.NotNull(SIA.Path);
            Assert.Equal(fixture.Host.Address, CustomText.EduHost);
            Assert.False(SIA.Account.IsAuth);
            Assert.NotNull(Log.Writer);
            Assert.IsType<InfoCollection>(SIA.Collection);
            Assert.IsType<Sytazo.IxvaVex.Foundation.EsDataCollection.EsDataCollection>(SIA.CollectionEs);
            Assert.IsType<MefContainerAdapter>(Container.Current);
            Assert.Same(Container.Current.Get<IUpdateViewModel>(), Container.Current.Get<IUpdateViewModel>());
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            fixture.PublishTestServices();
        }
    }
}
