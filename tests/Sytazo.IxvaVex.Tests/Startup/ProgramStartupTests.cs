using System.Reflection;
using dotnetCampus.ApplicationStartupManager;
using dotnetCampus.Telescope;
using Sytazo.Cli;
using Sytazo.Configurations.Core;
using Sytazo.IxvaVex.Api.StartupTaskFramework;

namespace Sytazo.IxvaVex.Tests.Startup;

/// <summary>
/// The program's own start: the assemblies Program names and the order their tasks get. The tasks'
/// bodies need WPF, so only the order is checked.
/// </summary>
public class ProgramStartupTests
{
    private static readonly string[] CriticalNodes = { "Foundation", "CoreUI", "UI", "AppReady", "StartupCompleted" };

    private static Assembly[] BuildStartupAssemblies()
        => (Assembly[])typeof(Sytazo.IxvaVex.Program).GetMethod("BuildStartupAssemblies", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, null)!;

    [Fact]
    public void EveryPartsTasksAreFoundAndOrderedAroundTheCriticalNodes()
    {
        var exporter = new AssemblyMetadataExporter(BuildStartupAssemblies());
        var manager = new StartupManager(CommandLine.Parse(Array.Empty<string>()),
                ConfigurationFactory.FromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "test.sconfig")),
                _ => Task.CompletedTask)
            .AddDynamicStartupTask(new DynamicStartupTask(_ => Task.CompletedTask, "Foundation", "ContainerStartup",
                StartupScheduler.Default, StartupCriticalLevel.Critical))
            .UseCriticalNodes(CriticalNodes)
            .AddStartupTaskMetadataCollector(() => exporter.ExportStartupTasks());

        var (order, predecessors, tasks) = manager.BuildGraph();

        foreach (var name in new[]
                 {
                     "CultureStartup", "ContainerStartup", "EABasicInfoStartup", "LogStartup", "CollectionStartup", "GuardStartup",
                     "AutoUpdaterStartup", "MessageDispatcherStartup", "IpcStartup", "UdiStartup", "MqttMessageDispatcherStartup",
                     "InstantMessagingStartup", "SocketServerStartup", "CommonAssistantStartup", "TeacherTabletAssistantStartup",
                     "PhotoShowsAssistantStartup", "WebRtcAssistantStartup", "PptAssistantStartup", "UIStartup",
                 })
        {
            Assert.Contains(name, tasks.Keys);
        }

        int At(string name) => order.IndexOf(name);
        for (var i = 1; i < CriticalNodes.Length; i++)
        {
            Assert.True(At(CriticalNodes[i - 1]) < At(CriticalNodes[i]));
        }

        foreach (var task in tasks.Values)
        {
            Assert.All(task.AfterTasks, after => Assert.True(At(after) >= 0 && At(after) < At(task.Name), $"{task.Name} after {after}"));
            Assert.All(task.BeforeTasks, before => Assert.True(At(task.Name) < At(before), $"{task.Name} before {before}"));
        }

        // Program's container registration must come after 017 replaces the container.
        var dynamicTask = tasks.Values.Single(t => t.Name.StartsWith(nameof(DynamicStartupTask)));
        Assert.Contains("ContainerStartup", predecessors[dynamicTask.Name]);
    }
}
