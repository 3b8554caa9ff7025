// Stand-in for dotnetCampus.Ipc: the log of an endpoint; subclasses decide where entries go.
using System;

namespace dotnetCampus.Ipc.Utils.Logging
{
    public class IpcLogger
    {
        public IpcLogger(string name)
        {
        }

        internal void LogInformation(string message) => Log(LogLevel.Information, message, null, (state, _) => state);

        protected virtual void Log<TState>(LogLevel logLevel, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
        }
    }
}
