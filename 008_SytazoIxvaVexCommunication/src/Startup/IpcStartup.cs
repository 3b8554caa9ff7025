/*
 * Builds the application IPC manager from the startup configuration, registers it in the container
 * under its own type, and creates its IPC provider right away instead of on first use.
 */
using Sytazo.Composition;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Communication.Ipc.Core;

using dotnetCampus.ApplicationStartupManager;

using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Communication.Startup
{
    [StartupTask(BeforeTasks = StartupTaskNames.CoreUI, AfterTasks = StartupTaskNames.Foundation, CriticalLevel = StartupCriticalLevel.High)]
    public sealed class IpcStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            var applicationIpcManager = new ApplicationIpcManager(context.Configs);
            Container.Current.Set(()=> applicationIpcManager);
            applicationIpcManager.GetOrCreateIpcProvider();
            return CompletedTask;
        }
    }
}
