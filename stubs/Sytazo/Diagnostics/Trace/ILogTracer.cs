// Stand-in for Sytazo.Diagnostics.Trace.ILogTracer (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// A named tracer: messages at or above <see cref="TraceLevel"/> go to <see cref="TraceListener.Instance"/>.
    /// </summary>
    public interface ILogTracer
    {
        TraceLevel TraceLevel { get; set; }

        void Debug(string message, params string[] tags);

        void Info(string message, params string[] tags);

        void Error(string message, params string[] tags);

        void Error(Exception exception);

        void Error(Exception exception, string message, params string[] tags);
    }
}
