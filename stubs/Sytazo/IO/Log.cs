// Stand-in for Sytazo.IO: the process-wide log. Entries go to the writer that configuration installs.
using System;

namespace Sytazo.IO
{
    public static partial class Log
    {
        /// <summary>
        /// Receives every entry; none until the log is configured.
        /// </summary>
        public static Action<LogLevel, string, Exception?>? Writer { get; set; }

        public static void Debug(string message) => Write(LogLevel.Debug, message, null);

        public static void Info(string message) => Write(LogLevel.Info, message, null);

        public static void Info(string message, Exception? exception) => Write(LogLevel.Info, message, exception);

        public static void Warn(string message, Exception? exception = null) => Write(LogLevel.Warn, message, exception);

        public static void Error(string message) => Write(LogLevel.Error, message, null);

        public static void Error(Exception exception) => Write(LogLevel.Error, exception.Message, exception);

        public static void Error(string message, Exception? exception) => Write(LogLevel.Error, message, exception);

        public static void Fatal(string message, Exception? exception) => Write(LogLevel.Fatal, message, exception);

        private static void Write(LogLevel level, string message, Exception? exception) => Writer?.Invoke(level, message, exception);
    }
}
