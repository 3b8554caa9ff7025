// Stand-in for Sytazo.Diagnostics.Trace.TraceLevel (the maker's diagnostics library).
namespace Sytazo.Diagnostics.Trace
{
    public enum TraceLevel
    {
        Debug,
        Info,
        Error,
    }
}
