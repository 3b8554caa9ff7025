/*
 * After the foundation stage and before the core UI, logs that MQTT is being set up and registers
 * a factory that creates an MqttMessageDispatcher as the container's IMqttMessageDispatcher.
 */
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Communication.Mqtt;

using dotnetCampus.ApplicationStartupManager;

using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Communication.Startup
{
    [StartupTask(BeforeTasks = StartupTaskNames.CoreUI, AfterTasks = StartupTaskNames.Foundation, CriticalLevel = StartupCriticalLevel.High)]
    public class MqttMessageDispatcherStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            Log.Info($"[Mqtt] 初始化Mqtt服务.");
            Container.Current.Set<IMqttMessageDispatcher>(() => new MqttMessageDispatcher());
            return base.RunAsync(context);
        }
    }
}
