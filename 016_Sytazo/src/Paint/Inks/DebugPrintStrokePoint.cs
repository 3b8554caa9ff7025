/*
 * Builds C# source text that would recreate a stroke's stylus points, one spc.Add line per point
 * with X, Y and pressure; the Stroke overload passes its StylusPoints to the collection overload.
 */
using System;
using System.Text;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    [Obsolete("此类只能在 DEBUG 下调用")]
    public static class DebugPrintStrokePoint
    {
        public static void Write(Stroke stroke)
        {
            Write(stroke.StylusPoints);
        }

        public static void Write(StylusPointCollection spc)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(
"            StylusPointCollection spc;\r\n            spc = new StylusPointCollection();");
            foreach (StylusPoint item in spc)
            {
                // Pressure gets an f suffix so the emitted text is a float literal.
                builder.Append($"spc.Add(new StylusPoint({item.X}, {item.Y}, {item.PressureFactor}f));\r\n");
            }
        }
    }
}
