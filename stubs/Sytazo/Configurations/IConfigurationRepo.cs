// Stand-in for Sytazo.Configurations.Core: a string key-value store.
namespace Sytazo.Configurations.Core
{
    public interface IConfigurationRepo
    {
        string? GetValue(string key);

        void SetValue(string key, string? value);
    }
}
