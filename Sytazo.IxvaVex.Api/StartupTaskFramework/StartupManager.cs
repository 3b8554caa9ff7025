using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using dotnetCampus.ApplicationStartupManager;
using Sytazo.Cli;
using Sytazo.Configurations.Core;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Api.StartupTaskFramework
{
    /// <summary>
    /// Runs the program's startup tasks once each, every task after those it follows. The critical
    /// nodes form a chain of empty milestones; a task placed only before a node also waits for the
    /// node ahead of it, and a task placed only after a node is also waited for by the node behind
    /// it. A failing Critical or Fatal task is handed to the shutdown-error handler.
    /// </summary>
    public class StartupManager
    {
        private readonly CommandLine _commandLine;
        private readonly FileConfigurationRepo _configurationRepo;
        private readonly Func<Exception, Task> _onShutdownError;
        private readonly List<StartupTaskMetadata> _dynamicTasks = new();
        private readonly List<Func<IEnumerable<StartupTaskMetadata>>> _collectors = new();
        private string[] _criticalNodes = Array.Empty<string>();

        public StartupManager(CommandLine commandLine, FileConfigurationRepo configurationRepo, Func<Exception, Task> onShutdownError)
        {
            _commandLine = commandLine;
            _configurationRepo = configurationRepo;
            _onShutdownError = onShutdownError;
        }

        public StartupManager AddDynamicStartupTask(DynamicStartupTask task)
        {
            _dynamicTasks.Add(task.Metadata);
            return this;
        }

        public StartupManager UseCriticalNodes(params string[] nodes)
        {
            _criticalNodes = nodes;
            return this;
        }

        public StartupManager AddStartupTaskMetadataCollector(Func<IEnumerable<StartupTaskMetadata>> collector)
        {
            _collectors.Add(collector);
            return this;
        }

        /// <summary>
        /// Starts every task as soon as those it follows have finished; completes when all have run.
        /// </summary>
        public Task Run()
        {
            var (order, predecessors, tasks) = BuildGraph();
            var context = new StartupContext(_commandLine, _configurationRepo.CreateAppConfigurator());
            var running = new Dictionary<string, Task>();
            foreach (var name in order)
            {
                var waitFor = predecessors[name].Select(p => running[p]).ToArray();
                running[name] = RunNodeAsync(tasks.GetValueOrDefault(name), waitFor, context);
            }

            return Task.WhenAll(running.Values);
        }

        /// <summary>
        /// Every task and critical node in an order that honours each Before and After, with the
        /// nodes each one waits for.
        /// </summary>
        internal (List<string> Order, Dictionary<string, HashSet<string>> Predecessors, Dictionary<string, StartupTaskMetadata> Tasks) BuildGraph()
        {
            var tasks = new Dictionary<string, StartupTaskMetadata>();
            foreach (var task in _dynamicTasks.Concat(_collectors.SelectMany(c => c())))
            {
                if (!tasks.TryAdd(task.Name, task))
                {
                    throw new InvalidOperationException($"Two startup tasks are named {task.Name}.");
                }
            }

            var predecessors = _criticalNodes.Concat(tasks.Keys).Distinct().ToDictionary(n => n, _ => new HashSet<string>());
            void AddEdge(string from, string to, string by)
            {
                if (predecessors.ContainsKey(from) && predecessors.ContainsKey(to))
                {
                    predecessors[to].Add(from);
                }
                else
                {
                    Log.Warn($"Startup task {by} names an unknown task {(predecessors.ContainsKey(from) ? to : from)}.");
                }
            }

            for (var i = 1; i < _criticalNodes.Length; i++)
            {
                AddEdge(_criticalNodes[i - 1], _criticalNodes[i], _criticalNodes[i]);
            }

            foreach (var task in tasks.Values)
            {
                foreach (var after in task.AfterTasks)
                {
                    AddEdge(after, task.Name, task.Name);
                }

                foreach (var before in task.BeforeTasks)
                {
                    AddEdge(task.Name, before, task.Name);
                }

                if (task.AfterTasks.Count == 0 && task.BeforeTasks.Count > 0)
                {
                    var index = Array.IndexOf(_criticalNodes, task.BeforeTasks[0]);
                    if (index > 0)
                    {
                        AddEdge(_criticalNodes[index - 1], task.Name, task.Name);
                    }
                }
                else if (task.BeforeTasks.Count == 0 && _criticalNodes.Length > 0)
                {
                    var index = task.AfterTasks.Count == 0 ? -1 : Array.IndexOf(_criticalNodes, task.AfterTasks[0]);
                    var next = index >= 0 && index + 1 < _criticalNodes.Length ? index + 1 : _criticalNodes.Length - 1;
                    if (_criticalNodes[next] != task.AfterTasks.FirstOrDefault())
                    {
                        AddEdge(task.Name, _criticalNodes[next], task.Name);
                    }
                }
            }

            var order = new List<string>();
            var remaining = predecessors.ToDictionary(p => p.Key, p => p.Value.Count);
            var ready = new Queue<string>(remaining.Where(r => r.Value == 0).Select(r => r.Key));
            while (ready.Count > 0)
            {
                var name = ready.Dequeue();
                order.Add(name);
                foreach (var follower in predecessors.Where(p => p.Value.Contains(name)).Select(p => p.Key))
                {
                    if (--remaining[follower] == 0)
                    {
                        ready.Enqueue(follower);
                    }
                }
            }

            if (order.Count != predecessors.Count)
            {
                throw new InvalidOperationException(
                    $"The startup tasks wait for each other in a circle: {string.Join(", ", predecessors.Keys.Except(order))}.");
            }

            return (order, predecessors, tasks);
        }

        private async Task RunNodeAsync(StartupTaskMetadata? task, Task[] waitFor, StartupContext context)
        {
            await Task.WhenAll(waitFor).ConfigureAwait(false);
            if (task is null)
            {
                return;
            }

            try
            {
                await Task.Run(() => task.Creator().ExecuteAsync(context)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error($"Startup task {task.Name} failed.", ex);
                if (task.CriticalLevel >= StartupCriticalLevel.Critical)
                {
                    await _onShutdownError(ex).ConfigureAwait(false);
                }
            }
        }
    }
}
