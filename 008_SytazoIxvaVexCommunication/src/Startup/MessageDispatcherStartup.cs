/*
 * Registers the message dispatcher after container startup and before the foundation stage, so it
 * is in place before the socket server, whose startup task runs after foundation, can receive
 * packets.
 */
using Sytazo.Composition;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Communication;

using dotnetCampus.ApplicationStartupManager;

using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Communication.Startup
{
    [StartupTask(BeforeTasks = StartupTaskNames.Foundation, AfterTasks = StartupTaskNames.ContainerStartup, CriticalLevel = StartupCriticalLevel.High)]
    public sealed class MessageDispatcherStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            Container.Current.Set<IMessageDispatcher>(() => new MessageDispatcher());
            return base.RunAsync(context);
        }
    }
}
