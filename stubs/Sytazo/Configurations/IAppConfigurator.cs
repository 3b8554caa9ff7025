// Stand-in for Sytazo.Configurations: hands out typed views over one configuration store.
namespace Sytazo.Configurations
{
    public interface IAppConfigurator
    {
        T Of<T>() where T : Configuration, new();
    }
}
