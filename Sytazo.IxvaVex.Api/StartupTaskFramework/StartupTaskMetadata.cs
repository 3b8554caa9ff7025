using System;
using System.Collections.Generic;
using System.Linq;
using dotnetCampus.ApplicationStartupManager;

namespace Sytazo.IxvaVex.Api.StartupTaskFramework
{
    /// <summary>
    /// A task as the startup manager orders it: its name, the names it runs before and after, and
    /// how to create it.
    /// </summary>
    public class StartupTaskMetadata
    {
        public StartupTaskMetadata(string name, Func<StartupTask> creator, string? beforeTasks, IEnumerable<string>? afterTasks,
            StartupCriticalLevel criticalLevel, StartupScheduler scheduler = StartupScheduler.Default)
        {
            Name = name;
            Creator = creator;
            BeforeTasks = Split(beforeTasks);
            AfterTasks = (afterTasks ?? Array.Empty<string>()).SelectMany(Split).Distinct().ToArray();
            CriticalLevel = criticalLevel;
            Scheduler = scheduler;
        }

        public string Name { get; }

        public Func<StartupTask> Creator { get; }

        public IReadOnlyList<string> BeforeTasks { get; }

        public IReadOnlyList<string> AfterTasks { get; }

        public StartupCriticalLevel CriticalLevel { get; }

        public StartupScheduler Scheduler { get; }

        internal static StartupTaskMetadata FromAttribute(Type type, StartupTaskAttribute attribute, Func<StartupTask> creator)
            => new(type.Name, creator, attribute.BeforeTasks,
                new[] { attribute.AfterTasks ?? string.Empty }.Concat(attribute.AfterTaskList ?? Array.Empty<string>()),
                attribute.CriticalLevel);

        private static string[] Split(string? names)
            => (names ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }
}
