/*
 * Visual that holds a Stroke and redraws it as a filled geometry with a fixed brush and drawing
 * attributes. Subclasses can set ShouldUseCustomRedraw and override CustomRedraw to take over the
 * drawing.
 */
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Internal.Ink;

namespace Sytazo.Paint.Inks.Visual_
{
    public class StrokeVisual : DrawingVisual
    {
        private readonly SolidColorBrush _brush;
        private readonly DrawingAttributes _drawingAttributes;

        public StrokeVisual(SolidColorBrush brush, DrawingAttributes drawingAttributes)
        {
            _brush = brush;
            _drawingAttributes = drawingAttributes;
        }

        public StrokeVisual(SolidColorBrush brush, DrawingAttributes drawingAttributes,
            StylusPointCollection stylusPointCollection) : this(brush, drawingAttributes)
        {
            // The stroke shares the same DrawingAttributes instance that was passed to the
            // constructor.
            Stroke = new Stroke(stylusPointCollection)
            {
                DrawingAttributes = _drawingAttributes
            };
        }

        /// <summary>
        /// Stays null when the visual is built with the two-argument constructor, until it is
        /// assigned.
        /// </summary>
        public Stroke Stroke { get; set; }

        public void Redraw()
        {
            // When the flag is set, the default geometry path is skipped entirely.
            if (ShouldUseCustomRedraw)
            {
                CustomRedraw();
                return;
            }

            using (var context = RenderOpen())
            {
                // The iterator uses the constructor's drawing attributes, not
                // Stroke.DrawingAttributes, so replacing Stroke does not change the shape or size
                // used here.
                var iterator = StrokeNodeIterator.GetIterator(Stroke, _drawingAttributes);
                StrokeRenderer.CalcGeometryAndBounds(iterator, _drawingAttributes, false, out var geometry, out var geometryBounds);
                context.DrawGeometry(_brush, null, geometry);
            }
        }

        protected virtual void CustomRedraw()
        {
        }

        protected bool ShouldUseCustomRedraw { get; set; }
    }
}
