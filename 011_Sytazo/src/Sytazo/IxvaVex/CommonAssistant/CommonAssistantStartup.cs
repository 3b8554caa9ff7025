/*
 * Registers the QR code token provider and the client manager as container factories and resolves
 * the client manager immediately. It then starts the common message handlers, registers one
 * network penetration manager, and completes synchronously.
 */
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using dotnetCampus.ApplicationStartupManager;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.CommonAssistant
{
    [StartupTask(BeforeTasks = "UI", AfterTasks = "Foundation", CriticalLevel = StartupCriticalLevel.Fatal)]
    public sealed class CommonAssistantStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            Container.Current.Set<IQrcodeTokenProvider>(() => new QrcodeTokenProvider());
            Container.Current.Set<IClientManager>(() => new ClientManager());
            // 握手处理与未握手拦截须在其他消息可达之前就绪
            Container.Current.Get<IClientManager>();
            CommonMessageHandler.Start();
            // Created here rather than inside the factory, so its dispatcher registrations happen
            // during startup and every lookup returns this same instance.
            var networkPenetrationManager = new NetworkPenetrationManager();
            Container.Current.Set<INetworkPenetrationManager>(() => networkPenetrationManager);
            return CompletedTask;
        }
    }
}
