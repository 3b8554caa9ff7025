/*
 * Startup task, ordered after CommonAssistantStartup and before CoreUI and marked critical, that
 * constructs a WebRtcMessageHandler and then runs the base task.
 */
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.WebRtcAssistant.Message;
using dotnetCampus.ApplicationStartupManager;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.WebRtcAssistant;

/// <summary>
/// WebRtc 助手的启动项。
/// </summary>
[StartupTask(BeforeTasks = "CoreUI", AfterTasks = "CommonAssistantStartup",
             CriticalLevel = StartupCriticalLevel.Critical)]
public sealed class WebRtcAssistantStartup : StartupTask
{
    protected override Task RunAsync(StartupContext context)
    {
        // The instance is discarded, so only its constructor's effects remain.
        new WebRtcMessageHandler();
        return base.RunAsync(context);
    }
}
