// Stand-in for Sytazo.IO: installs a file logger as the process-wide log.
namespace Sytazo.IO
{
    public static partial class Log
    {
        public static void Configure(LoggerConfiguration configuration)
        {
            Writer = configuration.Write;
            configuration.OnConfigured();
        }
    }
}
