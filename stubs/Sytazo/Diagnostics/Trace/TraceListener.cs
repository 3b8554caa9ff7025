// Stand-in for Sytazo.Diagnostics.Trace.TraceListener (the maker's diagnostics library).
namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// The process-wide listener the tracers write to; null drops every message.
    /// </summary>
    public static class TraceListener
    {
        public static ITracerListener? Instance { get; set; }
    }
}
