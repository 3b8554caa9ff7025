using System.Linq;
using System.Reflection;

namespace Sytazo.IxvaVex.Foundation.Properties
{
    /// <summary>
    /// Reads the product attributes of an assembly; the indexer reads its AssemblyMetadata entries.
    /// A missing attribute reads as an empty string.
    /// </summary>
    public class AppInfo : IAppInfo
    {
        private readonly Assembly? _assembly;

        public AppInfo(Assembly? assembly)
        {
            _assembly = assembly;
        }

        public string this[string key]
            => _assembly?.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value ?? string.Empty;

        public string ProductName => _assembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;

        public string Version
            => _assembly?.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? _assembly?.GetName().Version?.ToString() ?? string.Empty;

        public string Company => _assembly?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;
    }
}
