namespace Sytazo.Paint.Inks.HighPrecision.PostProcessing
{
    /// <summary>
    /// 笔尖按模式换算压感的实时笔迹
    /// </summary>
    public class DynamicPressureFactorDynamicRenderer : HardPenInputFromBoardDynamicRenderer
    {
        private readonly DynamicPressureFactorInputFromBoardWritingMode _mode;

        public DynamicPressureFactorDynamicRenderer(InkCanvas inkCanvas, DynamicPressureFactorInputFromBoardWritingMode mode)
            : base(inkCanvas)
        {
            _mode = mode;
        }

        public override InkStrokeTipBuilder GetInkStrokeTipBuilder() => new DynamicPressureFactorInkStrokeTipBuilder(_mode);
    }
}
