using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Api.SIA
{
    /// <summary>
    /// Loose settings read by key (section "Default").
    /// </summary>
    public sealed class DefaultConfiguration : Configuration
    {
        public string? this[string key]
        {
            get => GetString(key);
            set => SetValue(value, key);
        }
    }
}
