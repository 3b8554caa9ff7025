using System.Threading.Tasks;
using dotnetCampus.ApplicationStartupManager;
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.UI.Connection;
using Sytazo.IxvaVex.UI.Dialogs;

namespace Sytazo.IxvaVex.UI
{
	/// <summary>
	/// Registers the UI's services once the Foundation container is in place and before the
	/// communication tasks (CoreUI), so a second launch, a phone or the PPT assistant can reach
	/// the connection window from the start; SIA.Notification shows its messages in the UI's
	/// message dialog. IUpdateViewModel is registered by the Foundation's ContainerStartup.
	/// </summary>
	[StartupTask(BeforeTasks = StartupTaskNames.CoreUI, AfterTasks = StartupTaskNames.Foundation)]
	public class UIStartup : StartupTask
	{
		protected override Task RunAsync(StartupContext context)
		{
			Container.Current.Set(() => new ConnectionWindowViewModel());
			Container.Current.Set<IConnectionInfoProvider>(() => new ConnectionInfoProvider());
			Container.Current.Set<IConnectionWindowManager>(() => new ConnectionWindowManager());
			Container.Current.Set<IMessageDialogGenerator>(() => new MessageDialogGenerator());
			SIA.SetNotification(new MessageDialogNotification());
			return CompletedTask;
		}
	}
}
