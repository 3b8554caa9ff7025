using System.Threading.Tasks;
using dotnetCampus.ApplicationStartupManager;
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.Api.StartupTaskFramework.CommandLines;

namespace Sytazo.IxvaVex.UI
{
	/// <summary>
	/// Shows the connection window when the user starts the program, once the UI stage is done:
	/// by then the socket server, the client manager, the QR token and the PPT monitor the window
	/// reads are registered. After an update restart the program stays in the background; a later
	/// launch shows the window through the running instance.
	/// </summary>
	[StartupTask(BeforeTasks = "AppReady", AfterTasks = StartupTaskNames.UI)]
	public class ConnectionWindowStartup : StartupTask
	{
		protected override Task RunAsync(StartupContext context)
		{
			var options = context.CommandLine.As(new OptionsParser());
			if (options.StartMode is StartMode.OTARestart)
			{
				return CompletedTask;
			}

			return Container.Current.Get<IConnectionWindowManager>().ShowConnectionWindow();
		}
	}
}
