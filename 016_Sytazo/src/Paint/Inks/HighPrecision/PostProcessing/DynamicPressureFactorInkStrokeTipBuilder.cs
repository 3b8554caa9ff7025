using System.Windows.Input;

namespace Sytazo.Paint.Inks.HighPrecision.PostProcessing
{
    /// <summary>
    /// 加入的每个点先按模式换算压感
    /// </summary>
    public class DynamicPressureFactorInkStrokeTipBuilder : DynamicRenderer.HardPenInkStrokeTipBuilder
    {
        private readonly DynamicPressureFactorInputFromBoardWritingMode _mode;

        public DynamicPressureFactorInkStrokeTipBuilder(DynamicPressureFactorInputFromBoardWritingMode mode)
        {
            _mode = mode;
        }

        public override StylusPointCollection? AddPoint(StylusPoint stylusPoint, int timestamp = -1)
        {
            stylusPoint.PressureFactor = _mode.PressureFactorConverter.ConvertPressureFactor(stylusPoint.PressureFactor);
            return base.AddPoint(stylusPoint, timestamp);
        }
    }
}
