// Stand-in for Sytazo.ComponentModel: whether the program runs under a debugger.
using System.Diagnostics;

namespace Sytazo.ComponentModel
{
    public static class DebuggingProperties
    {
        public static bool IsDebug => Debugger.IsAttached;
    }
}
