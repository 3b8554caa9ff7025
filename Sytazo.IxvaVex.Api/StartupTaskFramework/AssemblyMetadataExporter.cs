using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using dotnetCampus.ApplicationStartupManager;

namespace Sytazo.IxvaVex.Api.StartupTaskFramework
{
    /// <summary>
    /// Finds the startup tasks of the given assemblies: every concrete StartupTask class that
    /// carries a StartupTaskAttribute. An assembly named twice is read once.
    /// </summary>
    public class AssemblyMetadataExporter
    {
        private readonly Assembly[] _assemblies;

        public AssemblyMetadataExporter(Assembly[] assemblies)
        {
            _assemblies = assemblies.Distinct().ToArray();
        }

        public IEnumerable<StartupTaskMetadata> ExportStartupTasks()
            => from assembly in _assemblies
               from type in GetTypes(assembly)
               where !type.IsAbstract && typeof(StartupTask).IsAssignableFrom(type)
               let attribute = type.GetCustomAttribute<StartupTaskAttribute>()
               where attribute != null
               select StartupTaskMetadata.FromAttribute(type, attribute,
                   () => (StartupTask)Activator.CreateInstance(type, nonPublic: true)!);

        /// <summary>
        /// The types that load; where a UI framework is missing (as off Windows), its windows don't.
        /// </summary>
        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.OfType<Type>();
            }
        }
    }
}
