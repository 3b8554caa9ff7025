namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// Slide尺寸
    /// </summary>
    /// <param name="SlideWidth">Slide宽度</param>
    /// <param name="SlideHeight">Slide高度</param>
    internal readonly record struct SlideSize(float SlideWidth, float SlideHeight);
}
