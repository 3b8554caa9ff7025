// Stand-in for Sytazo.Diagnostics.Trace.Tracer (the maker's diagnostics library).
using System;
using System.Linq;

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// Tagged tracing: to <see cref="TraceListener.Instance"/> when one is set, otherwise into the
    /// process log.
    /// </summary>
    public static class Tracer
    {
        /// <summary>
        /// A tracer whose messages carry <paramref name="tags"/> first.
        /// </summary>
        public static ILogTracer BuildLogTracer(params string[] tags) => new LogTracer(tags);

        public static void Error(string message, params string[] tags) => Sytazo.IO.Log.Error(Format(message, tags));

        private static string Format(string message, string[] tags) =>
            tags.Length == 0 ? message : $"[{string.Join("][", tags)}] {message}";

        private sealed class LogTracer : ILogTracer
        {
            private readonly string[] _tags;

            public LogTracer(string[] tags) => _tags = tags;

            public TraceLevel TraceLevel { get; set; } = TraceLevel.Info;

            public void Debug(string message, params string[] tags) => Write(TraceLevel.Debug, "[Debug]", message, tags);

            public void Info(string message, params string[] tags) => Write(TraceLevel.Info, "[Info]", message, tags);

            public void Error(string message, params string[] tags) => Write(TraceLevel.Error, "[Error]", message, tags);

            public void Error(Exception exception) => Write(TraceLevel.Error, "[Error]", exception.ToString(), Array.Empty<string>());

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

                var listener = TraceListener.Instance;
                if (listener != null)
                {
                    listener.Trace(eventId, message, Tags(tags));
                    return;
                }

                var text = Format(message, Tags(tags));
                switch (level)
                {
                    case TraceLevel.Debug:
                        Sytazo.IO.Log.Debug(text);
                        break;
                    case TraceLevel.Info:
                        Sytazo.IO.Log.Info(text);
                        break;
                    default:
                        Sytazo.IO.Log.Error(text);
                        break;
                }
            }

            private string[] Tags(string[] tags) => _tags.Concat(tags ?? Array.Empty<string>()).ToArray();
        }
    }
}
