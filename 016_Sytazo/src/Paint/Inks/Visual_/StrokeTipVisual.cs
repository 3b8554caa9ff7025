/*
 * Visual that redraws a stroke tip from a given point collection, building the geometry with the
 * internal stroke renderer and filling it with the stored brush.
 */
using System.Windows;
using System.Windows.Ink;
using Sytazo.Internal.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.Inks.Visual_
{
    public class StrokeTipVisual : DrawingVisual, IStrokeTipVisual
    {
        private readonly SolidColorBrush _brush;
        private readonly DrawingAttributes _drawingAttributes;

        public StrokeTipVisual(SolidColorBrush brush, DrawingAttributes drawingAttributes)
        {
            _brush = brush;
            _drawingAttributes = drawingAttributes;
        }

        public void Redraw(StylusPointCollection stylusPoints)
        {
            // The bounds from the renderer are not used; only the geometry is drawn.
            StrokeRenderer.CalcGeometryAndBounds(StrokeNodeIterator.GetIterator(stylusPoints, _drawingAttributes),
                _drawingAttributes, false, out var geometry, out var bounds);

            // Each RenderOpen replaces the visual's previous content, and the null pen fills the
            // shape without an outline.
            using var context = RenderOpen();
            context.DrawGeometry(_brush, null, geometry);
        }
    }
}
