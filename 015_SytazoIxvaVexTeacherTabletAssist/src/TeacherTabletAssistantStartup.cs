/*
 * Startup task that runs after CommonAssistantStartup and before CoreUI. It creates the tablet
 * communication module with a new AccountSsoService and calls Initialize once, so the tablet pipe
 * handlers and the expiry timer are active before the UI appears.
 */
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation.Login.LoginBySso;
using Sytazo.IxvaVex.TeacherTabletAssistant.Communication;
using dotnetCampus.ApplicationStartupManager;

namespace Sytazo.IxvaVex.TeacherTabletAssistant;

/// <summary>
/// 小助手启动任务类。
/// </summary>
[StartupTask(BeforeTasks = "CoreUI" // 在 UI 显示之前做一些准备
    , AfterTasks = "CommonAssistantStartup"
    , CriticalLevel = StartupCriticalLevel.Normal
    )]
public sealed class TeacherTabletAssistantStartup : StartupTask
{
    protected override Task RunAsync(StartupContext context)
    {
        // The module is not stored here. The AccountSsoService created on this line is the one
        // shared by the module and its expiry checker.
        new TabletCommunicationModule(new AccountSsoService()).Initialize();
        return base.RunAsync(context);
    }
}

/// <summary>
/// 小助手容器配置导出器
/// </summary>
public sealed class TeacherTabletAssistantContainerExporter
{
}
