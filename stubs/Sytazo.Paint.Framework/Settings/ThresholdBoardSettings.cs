// Stand-in for Sytazo.Paint.Framework.Settings.ThresholdBoardSettings (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// Distances and angles below which input counts as no change.
    /// </summary>
    public class ThresholdBoardSettings : BoardSettings
    {
        public double AlignThreshold { get; set; } = 8;

        public double DragTolerance { get; set; } = 4;

        public double ManipulationRotateThreshold { get; set; } = 1;

        public double ManipulationScaleThreshold { get; set; } = 0.05;

        public double ManipulationTranslateThreshold { get; set; } = 4;

        public double ManipulationRotateAlignThreshold { get; set; } = 5;
    }
}
