// Stand-in for Sytazo.Diagnostics.Trace.Tracer (the maker's diagnostics library).
using System.Linq;

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// Tagged tracing into the process log.
    /// </summary>
    public static class Tracer
    {
        public static ILogTracer BuildLogTracer(params string[] tags) => new LogTracer(tags);

        public static void Error(string message, params string[] tags) => Sytazo.IO.Log.Error(Format(message, tags));

        private static string Format(string message, string[] tags) =>
            tags.Length == 0 ? message : $"[{string.Join("][", tags)}] {message}";

        private sealed class LogTracer : ILogTracer
        {
            private readonly string[] _tags;

            public LogTracer(string[] tags) => _tags = tags;

            public void Debug(string message) => Sytazo.IO.Log.Debug(Format(message, _tags));

            public void Error(string message) => Sytazo.IO.Log.Error(Format(message, _tags));

            public void Error(System.Exception exception) => Sytazo.IO.Log.Error(Format(exception.ToString(), _tags));
        }
    }
}
