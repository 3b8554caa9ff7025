// Stand-in for Sytazo.Diagnostics.Trace.ILogTracer (the maker's diagnostics library).

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// Writes tagged trace messages.
    /// </summary>
    public interface ILogTracer
    {
        void Debug(string message);

        void Error(string message);

        void Error(System.Exception exception);
    }
}
