// Stand-in for Sytazo.IO: one log entry as the formatters see it.
using System;

namespace Sytazo.IO
{
    public readonly struct LogValueContext
    {
        public LogValueContext(DateTime dateTime, LogLevel logLevel, string logMessage, Exception? exception, string? threadName, int threadId)
        {
            DateTime = dateTime;
            LogLevel = logLevel;
            LogMessage = logMessage;
            Exception = exception;
            ThreadName = threadName;
            ThreadId = threadId;
        }

        public DateTime DateTime { get; }

        public LogLevel LogLevel { get; }

        public string LogMessage { get; }

        public Exception? Exception { get; }

        public string? ThreadName { get; }

        public int ThreadId { get; }
    }
}
