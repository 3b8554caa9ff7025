using Sytazo.Cli;
using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Api.StartupTaskFramework
{
    /// <summary>
    /// What every startup task is handed: the command line and the program's configuration.
    /// </summary>
    public class StartupContext
    {
        public StartupContext(CommandLine commandLine, IAppConfigurator configs)
        {
            CommandLine = commandLine;
            Configs = configs;
        }

        public CommandLine CommandLine { get; }

        public IAppConfigurator Configs { get; }
    }
}
