using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Api.SIA
{
    /// <summary>
    /// The published configurator (<see cref="global::Sytazo.IxvaVex.SIA.AppConfigurator"/>), for
    /// files that import this namespace.
    /// </summary>
    public static class AppConfigurator
    {
        public static T Of<T>() where T : Configuration, new() => global::Sytazo.IxvaVex.SIA.AppConfigurator.Of<T>();

        public static DefaultConfiguration Default => Of<DefaultConfiguration>();
    }
}
