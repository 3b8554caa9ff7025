using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Api.StartupTaskFramework
{
    /// <summary>
    /// A unit of the program's start. Subclasses carry a StartupTaskAttribute that places them
    /// among the other tasks; the task's name is its class name.
    /// </summary>
    public abstract class StartupTask
    {
        protected static Task CompletedTask => Task.CompletedTask;

        protected virtual Task RunAsync(StartupContext context) => CompletedTask;

        internal Task ExecuteAsync(StartupContext context) => RunAsync(context);
    }
}
