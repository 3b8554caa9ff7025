/*
 * Startup task run before Foundation that registers app info, the app data path, the configurator
 * from the startup context and the account service. App info must be set first because the path is
 * built from its ProductFamily entry and ProductName, and the logging and collection tasks run
 * after this one.
 */
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation;
using Sytazo.IxvaVex.Foundation.Login;
using Sytazo.IxvaVex.Foundation.Properties;
using dotnetCampus.ApplicationStartupManager;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation
{
    [StartupTask(BeforeTasks = "Foundation")]
    internal sealed class EABasicInfoStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            SIA.SetAppInfo(AssemblyInfoConstants.AppInfo);
            SIA.SetSIAPath(new SIAPath(SIA.AppInfo["ProductFamily"], SIA.AppInfo.ProductName));
            SIA.SetAppConfigurator(context.Configs);
            SIA.SetAccountService(new AccountService());
            return base.RunAsync(context);
        }
    }
}
