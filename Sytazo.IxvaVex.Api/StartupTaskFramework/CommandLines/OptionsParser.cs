using System;
using System.Collections.Generic;
using Sytazo.Cli;

namespace Sytazo.IxvaVex.Api.StartupTaskFramework.CommandLines
{
    /// <summary>
    /// Builds <see cref="Options"/> from the command line; unknown options and values are ignored.
    /// </summary>
    public class OptionsParser : ICommandLineOptionParser<Options>
    {
        private readonly Options _options = new();

        public void SetValue(string name, IReadOnlyList<string> values)
        {
            if (values.Count == 0)
            {
                return;
            }

            if (string.Equals(name, nameof(Options.StartMode), StringComparison.OrdinalIgnoreCase)
                && Enum.TryParse<StartMode>(values[0], true, out var startMode))
            {
                _options.StartMode = startMode;
            }
            else if (string.Equals(name, nameof(Options.Pid), StringComparison.OrdinalIgnoreCase))
            {
                _options.Pid = values[0];
            }
        }

        public Options Commit() => _options;
    }
}
