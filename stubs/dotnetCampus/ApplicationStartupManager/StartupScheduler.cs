// Stand-in for dotnetCampus.ApplicationStartupManager: where a task runs.
namespace dotnetCampus.ApplicationStartupManager
{
    public enum StartupScheduler
    {
        /// <summary>On the thread pool.</summary>
        Default,
    }
}
