// Stand-in for Sytazo.Configurations.Core: creates configuration stores.
namespace Sytazo.Configurations.Core
{
    public static class ConfigurationFactory
    {
        public static FileConfigurationRepo FromFile(string fileName) => new(fileName);
    }
}
