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
        public FrameworkElement CreateEraserVisual(Size size) => new System.Windows.Controls.Border
        {
            Width = size.Width,
            Height = size.Height,
            Background = Brushes.White,
            BorderBrush = Brushes.Gray,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(4),
            IsHitTestVisible = false,
        };
    }
}
