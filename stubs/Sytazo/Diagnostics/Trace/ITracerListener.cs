// Stand-in for Sytazo.Diagnostics.Trace.ITracerListener (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Trace
{
    /// <summary>
    /// Receives every traced message; the event id is "[Debug]", "[Info]" or "[Error]".
    /// </summary>
    public interface ITracerListener
    {
        void Trace(string eventId, string eventValue = null!, params string[] tag);

        void Trace(Exception exception, string type = null!, params string[] tag);
    }
}
