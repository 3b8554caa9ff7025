// Stand-in for Sytazo.Configurations: a typed view over the keys of one section of the store.
// The section is the class name without its "Configuration" suffix.
using System.Globalization;
using Sytazo.Configurations.Core;

namespace Sytazo.Configurations
{
    public abstract class Configuration
    {
        private IConfigurationRepo? _repo;

        protected Configuration()
        {
            var name = GetType().Name;
            SectionName = name.EndsWith(nameof(Configuration)) && name.Length > nameof(Configuration).Length
                ? name[..^nameof(Configuration).Length]
                : name;
        }

        /// <summary>
        /// A view over the given section; null for the class-name section.
        /// </summary>
        protected Configuration(string? sectionName)
            : this()
        {
            if (sectionName != null)
            {
                SectionName = sectionName;
            }
        }

        public string SectionName { get; }

        internal void Attach(IConfigurationRepo repo) => _repo = repo;

        protected string? GetString(string key) => _repo?.GetValue($"{SectionName}.{key}");

        protected int? GetInt32(string key)
            => int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;

        protected bool? GetBoolean(string key) => bool.TryParse(GetString(key), out var value) ? value : null;

        protected double? GetDouble(string key)
            => double.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : null;

        protected T? GetValue<T>(string key) where T : struct, System.Enum
            => System.Enum.TryParse<T>(GetString(key), true, out var value) ? value : null;

        protected void SetValue(object? value, string key)
            => _repo?.SetValue($"{SectionName}.{key}", value is null ? null : System.Convert.ToString(value, CultureInfo.InvariantCulture));
    }
}
