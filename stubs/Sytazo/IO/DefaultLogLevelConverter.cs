// Stand-in for Sytazo.IO: the text of a log level.
namespace Sytazo.IO
{
    public static class DefaultLogLevelConverter
    {
        public static string LogLevelToText(LogLevel logLevel) => logLevel.ToString();
    }
}
