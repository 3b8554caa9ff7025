/*
 * Forwards eraser size messages to the slide's tracer at most once every 100 seconds and drops the
 * rest. The first call always passes, because the stored time starts at DateTime.MinValue.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks
{
    internal static class EraserSizeTracer
    {
        private static DateTime LastUploadTime { get; set; }

        public static void Trace(Slide slide, string message)
        {
            var now = DateTime.Now;
            if ((now - LastUploadTime).TotalSeconds <= 100)
            {
                return;
            }

            LastUploadTime = now;
            slide.GetSettings<TraceSettings>().Tracer?.Trace("EraserSize", message);
        }
    }
}
