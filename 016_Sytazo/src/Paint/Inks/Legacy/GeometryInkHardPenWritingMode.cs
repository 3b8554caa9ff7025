/*
 * Each collected stroke becomes a filled GeometryInk: its points and drawing attributes are walked
 * as stroke nodes, their outline geometry is computed, and that geometry is filled with a solid
 * brush in the attributes' color.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Internal.Ink;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.Legacy
{
    public class GeometryInkHardPenWritingMode : HardPenInputFromBoardWritingMode
    {
        protected override Element StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var points = synchronizer.StylusPointCollection;
            var drawingAttributes = synchronizer.DrawingAttributes;
            // Only the geometry is used; the bounds output is discarded.
            StrokeRenderer.CalcGeometryAndBounds(
                StrokeNodeIterator.GetIterator(
                    points,
                    drawingAttributes),
                drawingAttributes,
                false,
                out Geometry geometry, out _);
            return new GeometryInk(geometry, new SolidColorBrush(drawingAttributes.Color));
        }

        public GeometryInkHardPenWritingMode()
        {
        }
    }
}
