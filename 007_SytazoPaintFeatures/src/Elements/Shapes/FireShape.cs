/*
 * Renders a two-part fire from Geometries[0] and Geometries[1], both stroked with the refreshed
 * DefaultPen.
 */
using System.Windows.Media;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 火焰图形。
    /// </summary>
    internal class FireShape : ShapeFromStream
    {
        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            RefreshPen(DefaultPen);
            drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[0]);
            // The inner part stays transparent when the fill counts as no colour; otherwise it
            // uses a shared brush from BrushCreator.
            var heartBrush = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : FireHeartBrush;
            drawingContext.DrawGeometry(heartBrush, DefaultPen, Geometries[1]);
        }

        private static SolidColorBrush FireHeartBrush => BrushCreator.GetOrCreate("#4CFFFFFF");

        public FireShape(ShapeType shapeType) : base(shapeType)
        { }
    }
}
