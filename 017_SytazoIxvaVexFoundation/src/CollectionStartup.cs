/*
 * Startup task that runs after basic info and logging are set up and before Foundation. It
 * installs the info and ES data collectors, then reports the Software_Start event, which needs
 * SIA.Collection to be set first.
 */
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation.EsDataCollection;
using dotnetCampus.ApplicationStartupManager;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation
{
    [StartupTask(BeforeTasks = "Foundation", AfterTaskList = new[] { "EABasicInfoStartup", "LogStartup" })]
    public class CollectionStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            SIA.SetCollection(new InfoCollection());
            SIA.SetCollectionEs(new EsDataCollection.EsDataCollection());
            SIA.Collection.ReportEvent("Software_Start");
            return base.RunAsync(context);
        }
    }
}
