// Stand-in for Sytazo.Hotspot.HotspotLog: the hotspot library's log, written to the process log.
using System;
using Sytazo.IO;

namespace Sytazo.Hotspot
{
    public static class HotspotLog
    {
        public static void Warn(string message, Exception? exception = null) => Log.Warn("[Hotspot] " + message, exception);
    }
}
