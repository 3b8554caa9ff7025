// Stand-in for Sytazo.Cli: builds an options object from the parsed options.
using System.Collections.Generic;

namespace Sytazo.Cli
{
    public interface ICommandLineOptionParser<out T>
    {
        void SetValue(string name, IReadOnlyList<string> values);

        T Commit();
    }
}
