/*
 * Startup task run before Foundation that makes a MEF adapter the global container and registers a
 * factory delegate that builds an UpdateViewModel for IUpdateViewModel.
 */
using Sytazo.Composition;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Utils.Logging;
using dotnetCampus.ApplicationStartupManager;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation
{
    [StartupTask(BeforeTasks = "Foundation")]
    public class ContainerStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            Container.Current = new MefContainerAdapter();
            Container.Current.Set<Update.IUpdateViewModel>(() => new Update.UpdateViewModel());
            return base.RunAsync(context);
        }
    }
}
