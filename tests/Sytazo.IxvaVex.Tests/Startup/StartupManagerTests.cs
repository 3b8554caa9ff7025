using System.Collections.Concurrent;
using dotnetCampus.ApplicationStartupManager;
using Sytazo.Cli;
using Sytazo.Configurations.Core;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Api.StartupTaskFramework.CommandLines;

namespace Sytazo.IxvaVex.Tests.Startup;

public class StartupManagerTests
{
    private static readonly string[] CriticalNodes = { "Foundation", "CoreUI", "UI", "AppReady", "StartupCompleted" };

    [Fact]
    public void OtaRestartOptionsAreParsed()
    {
        var options = CommandLine.Parse(new[] { "-StartMode", "OTARestart", "-Pid", "42" }).As(new OptionsParser());

        Assert.Equal(StartMode.OTARestart, options.StartMode);
        Assert.Equal("42", options.Pid);
    }

    [Fact]
    public async Task TasksRunOnceEachInTheirBeforeAndAfterOrder()
    {
        var log = new ConcurrentQueue<string>();
        var exporter = new AssemblyMetadataExporter(new[] { typeof(OrderedTask).Assembly, typeof(OrderedTask).Assembly });
        var manager = NewManager(_ => Task.CompletedTask)
            .AddDynamicStartupTask(new DynamicStartupTask(_ =>
            {
                log.Enqueue("Dynamic");
                return Task.CompletedTask;
            }, "Foundation", nameof(ContainerTask), StartupScheduler.Default, StartupCriticalLevel.Critical))
            .UseCriticalNodes(CriticalNodes)
            .AddStartupTaskMetadataCollector(() => exporter.ExportStartupTasks().Where(t => t.Name != nameof(FailingTask)));
        OrderedTask.Log = log;

        await manager.Run();

        var order = log.ToList();
        Assert.Equal(7, order.Count);
        Assert.Equal(order.Count, order.Distinct().Count());
        Assert.True(order.IndexOf(nameof(ContainerTask)) < order.IndexOf("Dynamic"));
        Assert.True(order.IndexOf(nameof(InfoTask)) < order.IndexOf(nameof(LogTask)));
        Assert.True(order.IndexOf(nameof(LogTask)) < order.IndexOf(nameof(CollectTask)));
        Assert.True(order.IndexOf(nameof(InfoTask)) < order.IndexOf(nameof(CollectTask)));
        // Placed only before CoreUI, so it waits for every Foundation task.
        foreach (var foundationTask in new[] { "Dynamic", nameof(ContainerTask), nameof(InfoTask), nameof(LogTask), nameof(CollectTask) })
        {
            Assert.True(order.IndexOf(foundationTask) < order.IndexOf(nameof(CultureTask)));
        }

        Assert.Equal(nameof(LateTask), order[^1]);
    }

    [Fact]
    public void CircularTasksAreRefused()
    {
        var manager = NewManager(_ => Task.CompletedTask)
            .AddDynamicStartupTask(new DynamicStartupTask(_ => Task.CompletedTask, "Foundation", "CoreUI", StartupScheduler.Default, StartupCriticalLevel.Normal))
            .UseCriticalNodes(CriticalNodes);

        Assert.Throws<InvalidOperationException>(() => manager.BuildGraph());
    }

    [Fact]
    public async Task OnlyAFailingCriticalTaskReachesTheShutdownHandler()
    {
        var errors = new ConcurrentQueue<Exception>();
        var exporter = new AssemblyMetadataExporter(new[] { typeof(FailingTask).Assembly });
        var manager = NewManager(ex =>
            {
                errors.Enqueue(ex);
                return Task.CompletedTask;
            })
            .AddDynamicStartupTask(new DynamicStartupTask(_ => throw new TimeoutException("minor"), "UI", "CoreUI", StartupScheduler.Default, StartupCriticalLevel.High))
            .UseCriticalNodes(CriticalNodes)
            .AddStartupTaskMetadataCollector(() => exporter.ExportStartupTasks().Where(t => t.Name == nameof(FailingTask)));

        await manager.Run();

        Assert.Equal("critical", Assert.Single(errors).Message);
    }

    private static StartupManager NewManager(Func<Exception, Task> onShutdownError)
        => new(CommandLine.Parse(Array.Empty<string>()),
            ConfigurationFactory.FromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "test.sconfig")),
            onShutdownError);

    public abstract class OrderedTask : StartupTask
    {
        public static ConcurrentQueue<string> Log { get; set; } = new();

        protected override async Task RunAsync(StartupContext context)
        {
            // Gives a task that was started too early the chance to finish after one it follows.
            await Task.Delay(GetType() == typeof(InfoTask) ? 50 : 1);
            Log.Enqueue(GetType().Name);
        }
    }

    [StartupTask(BeforeTasks = "Foundation")]
    public class ContainerTask : OrderedTask { }

    [StartupTask(BeforeTasks = "Foundation")]
    internal sealed class InfoTask : OrderedTask { }

    [StartupTask(BeforeTasks = "Foundation", AfterTasks = nameof(InfoTask))]
    public class LogTask : OrderedTask { }

    [StartupTask(BeforeTasks = "Foundation", AfterTaskList = new[] { nameof(InfoTask), nameof(LogTask) })]
    public class CollectTask : OrderedTask { }

    [StartupTask(BeforeTasks = "CoreUI")]
    public class CultureTask : OrderedTask { }

    [StartupTask(BeforeTasks = "StartupCompleted", AfterTasks = "AppReady")]
    public class LateTask : OrderedTask { }

    [StartupTask(BeforeTasks = "Foundation", CriticalLevel = StartupCriticalLevel.Fatal)]
    public class FailingTask : StartupTask
    {
        protected override Task RunAsync(StartupContext context) => throw new InvalidOperationException("critical");
    }
}
