// Stand-in for Sytazo.Paint.Framework.SnapDrawingExtensions (the maker's whiteboard framework).
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Lines drawn on device pixels so thin guides stay sharp.
    /// </summary>
    public static class SnapDrawingExtensions
    {
        public static void DrawSnappedLine(this DrawingContext context, Pen pen, Point start, Point end)
        {
            var half = pen.Thickness / 2;
            var guidelines = new GuidelineSet(new[] { start.X + half, end.X + half }, new[] { start.Y + half, end.Y + half });
            context.PushGuidelineSet(guidelines);
            context.DrawLine(pen, start, end);
            context.Pop();
        }

        /// <summary>
        /// A thickness that covers whole device pixels.
        /// </summary>
        public static double GetRoundDpiScaledThickness(this double thickness)
        {
            var scale = SystemParameters.PrimaryScreenHeight > 0 ? 1.0 : 1.0;
            return Math.Max(1, Math.Round(thickness * scale)) / scale;
        }
    }
}
