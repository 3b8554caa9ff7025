/*
 * Draws a soft-pen stroke live in segments: each point goes both to the current StrokeVisual and
 * to a SoftPenStrokeBuilder that retunes the pressure of the trailing points, and the visual is
 * then synced from the builder's stroke. When a visual reaches SegmentPointCount + 8 points a new
 * one is started that overlaps the old, so long strokes are split across several visuals. The pen
 * tip is an ellipse squashed to 0.6 of its width and rotated −52.5 degrees.
 */
using Sytazo.Paint.Settings;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    public class SoftPenDynamicInk : SegmentedRenderingDynamicInk
    {
        public SoftPenStrokeBuilder SoftPenStrokeBuilder { get; private set; }

        /// <summary>
        /// Width and height are thickness times scale; e.g. thickness 4 at scale 1.5 gives 6.
        /// </summary>
        public SoftPenDynamicInk(UIElement adornedElement, InkBoardSettings state)
            : this(adornedElement, new DrawingAttributes
            {
                Color = state.InkColor,
                Width = state.InkThickness * state.InkScale,
                Height = state.InkThickness * state.InkScale,
                FitToCurve = false
            })
        {
        }

        public SoftPenDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes)
            : base(adornedElement, drawingAttributes)
        {
            IsHitTestVisible = false;
            SegmentPointCount = 20;
            // Curve fitting is forced off here too, so it applies when attributes are passed in
            // directly.
            drawingAttributes.FitToCurve = false;
            Matrix matrix;
            matrix = new Matrix();
            matrix.Scale(0.6, 1);
            matrix.Rotate(-52.5);
            drawingAttributes.StylusTipTransform = matrix;
            SoftPenStrokeBuilder = new SoftPenStrokeBuilder
            {
                StrokeThickness = drawingAttributes.Width,
                StrokeColor = drawingAttributes.Color,
                DrawingAttributes = drawingAttributes
            };
        }

        protected override void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
            // 20 + 8 = 28 points; the extra 8 equal RearPointCount, the trailing points whose
            // pressure may still change.
            if (CurrentStrokeVisual.PointCount == SegmentPointCount + 8)
            {
                CreateNewVisual();
            }

            Points.Add(point);
            CurrentStrokeVisual.Add(point);
            // The builder fits curves only when Bezier interpolation is off.
            SoftPenStrokeBuilder.FitToCurve = !IsBezierInterpolationEnabled;
            SoftPenStrokeBuilder.AddPoint(point);

            CurrentStrokeVisual.SyncPoints(SoftPenStrokeBuilder.BuildingStroke, SoftPenStrokeBuilder.RearPointCount, 0);

            // A full redraw on the last point shows the final pressures of the trailing points.
            if (isLastPoint)
            {
                CurrentStrokeVisual.Redraw();
            }

            base.OnAppendPoint(point, isLastPoint);
        }

        protected override void CreateNewVisual()
        {
            {
                // The new stroke starts at index SegmentPointCount − 1, so segments share a point;
                // from 28 points, indices 19 to 27 (9 points) move into it.
                var newStroke = new Stroke(new StylusPointCollection(CurrentStrokeVisual.Stroke.StylusPoints.Skip(SegmentPointCount - 1))
                    , DrawingAttributes);
                // Removing the 8 trailing points leaves indices 0 to 19 in the old visual, so each
                // point after the shared one is drawn only in the new segment.
                for (int i = 0; i < SoftPenStrokeBuilder.RearPointCount; i++)
                {
                    CurrentStrokeVisual.Stroke.StylusPoints.RemoveAt(CurrentStrokeVisual.Stroke.StylusPoints.Count - 1);
                }

                CurrentStrokeVisual.Redraw();
                CurrentStrokeVisual = new StrokeVisual(DrawingAttributes)
                {
                    Stroke = newStroke
                };
                AddVisual(CurrentStrokeVisual);
                CurrentStrokeVisual.Redraw();
            }
        }
    }
}
