// Stand-in for Sytazo.IO: the level of a log entry.
namespace Sytazo.IO
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
    }
}
