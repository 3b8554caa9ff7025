// Stand-in for dotnetCampus.ApplicationStartupManager: the attribute that marks a startup task.
using System;

namespace dotnetCampus.ApplicationStartupManager
{
    /// <summary>
    /// Marks a startup task. Task names in <see cref="BeforeTasks"/> and <see cref="AfterTasks"/> are
    /// separated by ';'.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class StartupTaskAttribute : Attribute
    {
        public string? BeforeTasks { get; set; }

        public string? AfterTasks { get; set; }

        public string[]? AfterTaskList { get; set; }

        public StartupCriticalLevel CriticalLevel { get; set; }
    }
}
