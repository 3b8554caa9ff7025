// Stand-in for Sytazo.Internal.Ink.StrokeNodeIterator (the maker's copy of WPF's internal ink geometry).
using System;
using System.Windows.Ink;
using System.Windows.Input;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// The points and drawing attributes a stroke outline is built from.
    /// </summary>
    public class StrokeNodeIterator
    {
        public StrokeNodeIterator(DrawingAttributes drawingAttributes)
            : this(new StylusPointCollection(), drawingAttributes)
        {
        }

        private StrokeNodeIterator(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes)
        {
            StylusPoints = stylusPoints;
            DrawingAttributes = drawingAttributes;
        }

        public StylusPointCollection StylusPoints { get; }

        public DrawingAttributes DrawingAttributes { get; }

        public static StrokeNodeIterator GetIterator(Stroke stroke, DrawingAttributes drawingAttributes) =>
            new StrokeNodeIterator(stroke.StylusPoints, drawingAttributes);

        public static StrokeNodeIterator GetIterator(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes) =>
            new StrokeNodeIterator(stylusPoints, drawingAttributes);

        /// <summary>
        /// Pressure as a size factor: WPF's 0..1 pressure scaled so 0.5 draws at the nominal size.
        /// </summary>
        public static float GetNormalizedPressureFactor(float stylusPointPressureFactor) =>
            Math.Clamp(2f * stylusPointPressureFactor, 0.25f, 1.75f);
    }
}
