// Stand-in for Sytazo.IO.Log (the maker's logging library): whether logging is on.
namespace Sytazo.IO
{
    public static partial class Log
    {
        /// <summary>
        /// True while a writer is set (after the logger is configured).
        /// </summary>
        public static bool IsEnabled => Writer != null;
    }
}
