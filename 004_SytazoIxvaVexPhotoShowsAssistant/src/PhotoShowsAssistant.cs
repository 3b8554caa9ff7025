using Sytazo.Composition;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.Net.Core.Extensions;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Foundation;
using dotnetCampus.ApplicationStartupManager;
using System.Threading.Tasks;
using dotnetCampus.Telescope;


namespace Sytazo.IxvaVex.PhotoShowsAssistant
{
    public sealed class PhotoShowsAssistantContainerExporter
    {
    }

    /// <summary>
    /// This runs after CommonAssistantStartup and before UI, so the slideshow is set up before any
    /// window shows up.
    /// </summary>
    [StartupTask(BeforeTasks = "UI", AfterTasks = "CommonAssistantStartup", CriticalLevel = StartupCriticalLevel.High)]
    public sealed class PhotoShowsAssistantStartup : StartupTask
    {
        protected override Task RunAsync(StartupContext context)
        {
            // Registered as a factory, so the notifier is created when it is resolved.
            Container.Current.Set<IPhotoShowsNotify>(() => new PhotoShowsNotify());
            // The last handler argument sends photo downloads through the locked client's tunnel.
            PhotoShowsViewModel.Initialize(new(SIA.Path.GetTempFolder()
                                         , HttpRequestHostBackupFactory.BuildSettingsWithHostBackup()
                                         , SIA.Collection
                                         , SIA.AppConfigurator
                                         , SIA.Path.AppdataDependencyFolder
                                          , new NetworkPenetrationDownloadHandler()), false);

            // 准备从手机指令
            var _ = new AnnotationFromMobileRegister();
            // These registers are created only for their constructors' side effects; the instances
            // are then discarded.
            var __ = new PhotoShowsFromMobileRegister();

            // 准备从照片演示指令
            var annotationFromPhotoShowsRegister = new AnnotationFromPhotoShowsRegister();
            var photoShowsFromPhotoShowsRegister = new PhotoShowsFromPhotoShowsRegister();

            return CompletedTask;
        }
    }
}
