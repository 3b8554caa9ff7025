// Stand-in for Sytazo.Diagnostics.Trace.Tracer (the maker's diagnostics library).
using System;
using System.Linq;

namespace Sytazo.Diagnostics.Trace
{
    public static class Tracer
    {
        /// <summary>
        /// A tracer whose messages carry <paramref name="name"/> as their first tag.
        /// </summary>
        public static ILogTracer BuildLogTracer(string name) => new LogTracer(name);

        private sealed class LogTracer : ILogTracer
        {
            private readonly string _name;

            public LogTracer(string name) => _name = name;

            public TraceLevel TraceLevel { get; set; } = TraceLevel.Info;

            public void Debug(string message, params string[] tags) => Write(TraceLevel.Debug, "[Debug]", message, tags);

            public void Info(string message, params string[] tags) => Write(TraceLevel.Info, "[Info]", message, tags);

            public void Warn(string message, params string[] tags) => Write(TraceLevel.Warning, "[Warning]", message, tags);

            public void Error(string message, params string[] tags) => Write(TraceLevel.Error, "[Error]", message, tags);

            public void Error(Exception exception, string message, params string[] tags)
            {
                Write(TraceLevel.Error, "[Error]", $"{message} {exception}", tags);
                TraceListener.Instance?.Trace(exception, message, Tags(tags));
            }

            private void Write(TraceLevel level, string eventId, string message, string[] tags)
            {
                if (level < TraceLevel)
                {
                    return;
                }

                TraceListener.Instance?.Trace(eventId, message, Tags(tags));
            }

            private string[] Tags(string[] tags) => new[] { _name }.Concat(tags ?? Array.Empty<string>()).ToArray();
        }
    }
}
