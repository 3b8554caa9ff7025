namespace Sytazo.Paint.Inks.HighPrecision.PostProcessing
{
    /// <summary>
    /// 书写时按 <see cref="PressureFactorConverter"/> 换算压感的电磁板笔迹模式
    /// </summary>
    public class DynamicPressureFactorInputFromBoardWritingMode : SoftPenInputFromBoardWritingMode
    {
        public DynamicPressureFactorInputFromBoardWritingMode(PressureFactorConverter converter)
        {
            PressureFactorConverter = converter ?? new PressureFactorConverter();
        }

        protected DynamicPressureFactorInputFromBoardWritingMode()
            : this(new PressureFactorConverter())
        {
        }

        public PressureFactorConverter PressureFactorConverter { get; }

        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas) =>
            new DynamicPressureFactorDynamicRenderer(inkCanvas, this);
    }
}
