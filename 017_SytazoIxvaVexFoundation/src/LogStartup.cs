/*
 * Startup task that configures logging before Foundation and after EABasicInfoStartup, which
 * supplies the app version and data path the logger reads.
 */
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation;
using dotnetCampus.ApplicationStartupManager;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation
{
    [StartupTask(BeforeTasks = "Foundation", AfterTasks = "EABasicInfoStartup")]
    public class LogStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            SIALoggerConfiguration.ConfigureLog();
            return base.RunAsync(context);
        }
    }
}
