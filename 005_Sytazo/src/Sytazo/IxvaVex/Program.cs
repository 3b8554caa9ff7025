/*
 * Entry point that allows only one running instance, optionally waits for a previous process
 * during an update restart, then creates App and starts the startup-task pipeline on a background
 * thread while the UI loop runs. The pipeline loads the file configuration, publishes an assembly
 * metadata exporter into the composition container, and discovers startup tasks in the assemblies
 * listed by BuildStartupAssemblies. Cached collection data is written when the application exits.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Sytazo.Configurations.Core;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Api.StartupTaskFramework.CommandLines;
using Sytazo.IxvaVex.CommonAssistant;
using Sytazo.IxvaVex.Communication;
using Sytazo.IxvaVex.Communication.Ipc.AppSingletonProviders;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.FileTransferAssistant;
using Sytazo.IxvaVex.HardwareAssistant;
using Sytazo.IxvaVex.MirrorAssistant;
using Sytazo.IxvaVex.PassThroughAssistant;
using Sytazo.IxvaVex.PhotoShowsAssistant;
using Sytazo.IxvaVex.PptAssistant;
using Sytazo.IxvaVex.TeacherTabletAssistant;
using Sytazo.IxvaVex.UI;
using Sytazo.IxvaVex.Utils;
using Sytazo.IxvaVex.WebRtcAssistant;
using dotnetCampus.ApplicationStartupManager;

namespace Sytazo.IxvaVex;

public static class Program
{
    [STAThread]
    internal static int Main(string[] args)
    {
        // When another instance already holds the mutex, the arguments are forwarded to it and
        // this process exits with code 0 without creating any UI.
        if (!MutexHandler.CheckCanRun())
        {
            ActiveExistsInstance(args);
            return 0;
        }

        var commandLine = Sytazo.Cli.CommandLine.Parse(args);
        var options = commandLine.As(new OptionsParser());

        // In OTARestart mode this process blocks until the process identified by Pid exits. A
        // missing or non-numeric Pid skips the wait, and a failed lookup, for example because that
        // process has already ended, is only logged, so startup continues.
        if (options.StartMode is StartMode.OTARestart)
        {
            if (!string.IsNullOrEmpty(options.Pid))
            {
                if (int.TryParse(options.Pid,out var pid))
                {
                    try
                    {
                        var process = Process.GetProcessById(pid);
                        process.WaitForExit();
                    }
                    catch (Exception e)
                    {
                        Log.Error($"OTARestart GetProcessById Failed", e);
                    }
                }
            }
        }

        // Fire-and-forget: the environment variable is set on a pool thread and nothing waits for
        // it to finish.
        Task.Run(AddEnvironmentVariable);

        var application = new App();
        application.InitializeComponent();

        // The handler is an async lambda, so the cache write begins when Exit is raised.
        application.Exit += async (sender, eventArgs) =>
        {
            await SIA.Collection.CacheDataAsync();
        };

        // Returns at once, because the startup tasks run on a pool thread concurrently with
        // application.Run below.
        StartStartupTasks(commandLine);
        Sytazo.IO.Log.Info($"Startup CommandLine {Environment.CommandLine}");
        application.Run();
        return 0;
    }

    /// <summary>
    /// 启动所有启动任务均被标记了启动特性的任务
    /// </summary>
    private static void StartStartupTasks(Sytazo.Cli.CommandLine commandLine)
    {
        Task.Run(() =>
        {
            var file = ConfigUtils.GetConfigFilePath();
            var fileConfigurationRepo = ConfigurationFactory.FromFile(file);

            var metadataExporter = new AssemblyMetadataExporter(BuildStartupAssemblies());
            // The dynamic task puts metadataExporter into the container, so tasks that run after
            // it can resolve the exporter. Errors the manager reports are routed to
            // HandleShutdownError.
            new StartupManager(commandLine, fileConfigurationRepo, HandleShutdownError)
                .AddDynamicStartupTask(new DynamicStartupTask(c =>
                {
                    Sytazo.Composition.Container.Current.Set(() => metadataExporter);
                    return Task.CompletedTask;
                }, "Foundation", "ContainerStartup", StartupScheduler.Default, StartupCriticalLevel.Critical))
                .UseCriticalNodes("Foundation", "CoreUI", "UI", "AppReady", "StartupCompleted")
                .AddStartupTaskMetadataCollector(() => metadataExporter.ExportStartupTasks())
                .Run();
        });
    }

    /// <summary>
    /// Only logs the exception and returns a completed task; nothing else is done about the
    /// failure.
    /// </summary>
    private static Task HandleShutdownError(Exception ex)
    {
        Sytazo.IO.Log.Error("HandleShutdownError", ex);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Blocks the STA main thread with Wait until the existing instance has been activated.
    /// </summary>
    private static void ActiveExistsInstance(string[] args)
        => AppSingletonManager.ActiveExistsInstanceAsync(args).Wait();

    /// <summary>
    /// Only these assemblies are scanned for startup tasks, so a module whose assembly is not
    /// listed contributes no tasks.
    /// </summary>
    private static Assembly[] BuildStartupAssemblies()
        => new[]
        {
            typeof(Program).Assembly,
            typeof(FoundationContainerExporter).Assembly,
            typeof(CommonAssistantContainerExporter).Assembly,
            typeof(TeacherTabletAssistantContainerExporter).Assembly,
            typeof(PassThroughAssistantContainerExporter).Assembly,
            typeof(CommunicationContainerExporter).Assembly,
            typeof(PptAssistantContainerExporter).Assembly,
            typeof(MirrorAssistantContainerExporter).Assembly,
            typeof(WebRtcAssistantContainerExporter).Assembly,
            typeof(FileTransferAssistantContainerExporter).Assembly,
            typeof(PhotoShowsAssistantContainerExporter).Assembly,
            typeof(HardwareAssistantExporter).Assembly,
            typeof(UIContainerExporter).Assembly,
        };

    /// <summary>
    /// 配置环境变量 使其支持5.0以上环境下的运行依赖
    /// </summary>
    private static void AddEnvironmentVariable()
    {
        // The variable name follows the OS bitness rather than the process bitness: any 64-bit OS
        // gets DOTNET_ROOT(x86).
        var value = Environment.Is64BitOperatingSystem ? "DOTNET_ROOT(x86)" : "DOTNET_ROOT";
        // Example: with ApplicationBase C:\App\ the value becomes C:\App\runtime.
        var path = System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "runtime");
        // Affects only the current process environment; child processes started afterwards inherit
        // it.
        Environment.SetEnvironmentVariable(value, path);
    }
}
