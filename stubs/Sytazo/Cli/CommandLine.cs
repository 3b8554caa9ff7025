// Stand-in for Sytazo.Cli: a command line split into "-Name value..." options.
using System;
using System.Collections.Generic;

namespace Sytazo.Cli
{
    public class CommandLine
    {
        private readonly Dictionary<string, List<string>> _options = new(StringComparer.OrdinalIgnoreCase);

        private CommandLine(IReadOnlyList<string> arguments)
        {
            List<string>? values = null;
            foreach (var argument in arguments)
            {
                if (argument.Length > 1 && (argument[0] == '-' || argument[0] == '/'))
                {
                    var name = argument.TrimStart('-', '/');
                    if (!_options.TryGetValue(name, out values))
                    {
                        _options[name] = values = new List<string>();
                    }
                }
                else
                {
                    values?.Add(argument);
                }
            }
        }

        public static CommandLine Parse(string[] args) => new(args);

        /// <summary>
        /// Hands every option to <paramref name="parser"/> and returns what it builds.
        /// </summary>
        public T As<T>(ICommandLineOptionParser<T> parser)
        {
            foreach (var option in _options)
            {
                parser.SetValue(option.Key, option.Value);
            }

            return parser.Commit();
        }
    }
}
