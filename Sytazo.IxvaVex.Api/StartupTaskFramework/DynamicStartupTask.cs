using System;
using System.Threading;
using System.Threading.Tasks;
using dotnetCampus.ApplicationStartupManager;

namespace Sytazo.IxvaVex.Api.StartupTaskFramework
{
    /// <summary>
    /// A startup task given as a delegate rather than a class.
    /// </summary>
    public class DynamicStartupTask : StartupTask
    {
        private static int _count;
        private readonly Func<StartupContext, Task> _run;

        public DynamicStartupTask(Func<StartupContext, Task> run, string beforeTasks, string afterTasks,
            StartupScheduler scheduler, StartupCriticalLevel criticalLevel)
        {
            _run = run;
            Metadata = new StartupTaskMetadata($"{nameof(DynamicStartupTask)}{Interlocked.Increment(ref _count)}",
                () => this, beforeTasks, new[] { afterTasks }, criticalLevel, scheduler);
        }

        internal StartupTaskMetadata Metadata { get; }

        protected override Task RunAsync(StartupContext context) => _run(context);
    }
}
