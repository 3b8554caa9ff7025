/*
 * SoftPenMode fixes its ink settings at switch-on, scaling a copy's thickness when normalisation
 * is on, creates a SoftPenDynamicInk per stroke with a fresh id, and commits a stroke by
 * converting it to a static Ink, adding it to the slide and recording an undo step.
 * SoftPenStrokeBuilder collects points for that ink: a new point enters at a tenth of its
 * pressure, and each later point raises the preceding ones a step, so after eight more points it
 * is back at its own pressure, capped at 1.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using System;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// Drawing mode for <see cref="Ink"/>.
    /// </summary>
    public class SoftPenMode : PenMode
    {
        /// <summary>
        /// Set in OnSwitchOn; CreateDynamicInk depends on it, so the mode must be switched on
        /// before writing.
        /// </summary>
        private InkBoardSettings _inkBoardSettings;

        protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
        {
            Ink ink = (Ink)dynamicInk.AsStatic();
            ink.SetId(dynamicInk.InkId);
            CurrentSlide.Add(ink);
            dynamicInk.Ink = ink;
            InsertAddingOperation(ink);
        }

        protected override void OnSwitchOn()
        {
            if (InkBoardSettings.NormalizeInkThickness)
            {
                // A copy is scaled so the slide's own settings keep their thickness.
                _inkBoardSettings = new InkBoardSettings();
                _inkBoardSettings.UpdateBoardSettings(InkBoardSettings);
                _inkBoardSettings.InkThickness *= InkThicknessUtils.GetInkThicknessScaleForNormalize(CurrentSlide);
            }
            else
            {
                _inkBoardSettings = InkBoardSettings;
            }

            base.OnSwitchOn();
        }

        protected override DynamicInk CreateDynamicInk()
        {
            // "N" formats the Guid as 32 hex digits without hyphens.
            return new SoftPenDynamicInk(CurrentSlide, _inkBoardSettings)
            {
                InkId = Guid.NewGuid().ToString("N")
            };
        }
    }
    public class SoftPenStrokeBuilder
    {

        public Stroke BuildingStroke { get; private set; }

        public StylusPoint AddPoint(StylusPoint stylusPoint)
        {
            // On the first call the stroke starts with this point at a fixed 0.5 pressure, and the
            // same point is then added again below.
            if (BuildingStroke == null)
            {
                BuildingStroke = CreateStroke(stylusPoint);
            }
            // Ratio(9) is 10, so a new point of pressure 0.6 enters at 0.06.
            stylusPoint.PressureFactor /= Ratio(9);
            // Steps back over at most 8 points, never the first; step i multiplies by Ratio(10 −
            // i) / Ratio(9 − i), so a point's pressure goes p/10, p/6, p/5, p/2.9, p/2.3, p/1.8,
            // p/1.5, p/1.25, then p; e.g. 0.6 becomes 0.06, 0.1, 0.12 and so on up to 0.6.
            for (int i = 1; i <= RearPointCount && (BuildingStroke.StylusPoints.Count - i) >= 1; i++)
            {
                StylusPoint point = BuildingStroke.StylusPoints[BuildingStroke.StylusPoints.Count - i];
                var pressureFactor = (point.PressureFactor / Ratio(9 - i)) * Ratio(10 - i);
                point.PressureFactor = Math.Min(pressureFactor, 1);
                BuildingStroke.StylusPoints[BuildingStroke.StylusPoints.Count - i] = point;
            }

            BuildingStroke.StylusPoints.Add(stylusPoint);

            return stylusPoint;
        }

        public Color StrokeColor { get; set; }

        public double StrokeThickness { get; set; }

        public DrawingAttributes DrawingAttributes { get; set; }

        private Stroke CreateStroke(StylusPoint point)
        {
            StylusPoint firstPoint = new StylusPoint(point.X, point.Y, FirstPointPressureFactor);
            StylusPointCollection spc = new StylusPointCollection();
            spc.Add(firstPoint);

            return new Stroke(spc, DrawingAttributes);
        }

        /// <summary>
        /// Also sets how many trailing points SoftPenDynamicInk trims when it starts a new segment.
        /// </summary>
        public const int RearPointCount = 8;

        private const float FirstPointPressureFactor = 0.5f;

        public bool FitToCurve { get; set; }

        /// <summary>
        /// Levels 1 to 6 and 9 come from the table; other levels give level − 2, so 7 gives 5 and 8
        /// gives 6.
        /// </summary>
        private float Ratio(int level)
        {
            if (level == 1) { return 1.0f; }
            if (level == 2) { return 1.25f; }
            if (level == 3) { return 1.5f; }
            if (level == 4) { return 1.8f; }
            if (level == 5) { return 2.3f; }
            if (level == 6) { return 2.9f; }
            if (level == 9) { return 10f; }
            return level - 2;
        }
    }
}
