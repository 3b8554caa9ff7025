// Stand-in for Sytazo.Paint.Framework.EraserSettings (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public class EraserSettings : Settings.BoardSettings
    {
        public static Size DefaultEraserSize { get; } = new Size(60, 90);

        public Size GetEraserSize() => DefaultEraserSize;

        /// <summary>
        /// A rounded rectangle of the eraser's size.
        /// </summary>
        public DrawingVisual CreateEraserVisual(Size size)
        {
            var visual = new DrawingVisual();
            using var context = visual.RenderOpen();
            context.DrawRoundedRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(size), 4, 4);
            return visual;
        }
    }
}
