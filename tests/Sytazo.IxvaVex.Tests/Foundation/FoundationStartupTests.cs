using dotnetCampus.ApplicationStartupManager;
using Sytazo.Cli;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.Foundation.Login.LoginBySso;
using Sytazo.IxvaVex.Foundation.Web.PcModuleCheck;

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
    public async Task AfterTheFoundationStartsATabletSsoRegistrationSignsInAndTheModuleCheckSendsItsToken()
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
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(fixture.Root, "Roaming")).FullName);
        try
        {
            await manager.Run();
            await SIA.Account.AutoLoginBySsoAsync();
            var signedInBefore = SIA.Account.IsAuth;

            // The store the teacher tablet's registrations go to (TeacherTabletAssistantStartup).
            var tablet = new AccountSsoService();
            await tablet.SaveUserInfoToLocalSsoAsync("older-app", new List<string>(), "older-user", "older-token", "n", "n", "p");
            await Task.Delay(20);
            await tablet.SaveUserInfoToLocalSsoAsync("tablet-app", new List<string>(), "teacher-1", "tablet-token", "n", "n", "p");
            fixture.Host.EntitledTokens.Add("tablet-token");
            await SIA.Account.AutoLoginBySsoAsync();
            var modules = await new ModuleUsageService(SIA.Account.Token).CheckPcModuleEnableAsync("norvavanScreenPerceptionEntrance");

            Assert.Empty(errors);
            Assert.Equal(fixture.Host.Address, CustomText.EduHost);
            Assert.False(signedInBefore);
            Assert.Equal("teacher-1", SIA.Account.UserId);
            Assert.True(modules.EntryCollection.NorvavanScreenPerceptionEntrance.IsEnabled);
            Assert.Contains(fixture.Host.RequestsTo("/api/v1/pcmodule/check"), r => r.Headers["token"] == "tablet-token");
        }
        finally
        {
            SIA.Account.Logout();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            fixture.PublishTestServices();
        }
    }
}
