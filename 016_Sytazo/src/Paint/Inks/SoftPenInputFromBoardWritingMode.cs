/*
 * Reuses the whole board-input pen mode unchanged except for the renderer: GetDynamicRenderer
 * returns a SoftPenInputFromBoardDynamicRenderer, so strokes are drawn with the soft-pen tip.
 */
using Sytazo.Paint.Framework;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     启用电磁输入板的笔迹模式
    /// </summary>
    public class SoftPenInputFromBoardWritingMode : HardPenInputFromBoardWritingMode
    {
        public SoftPenInputFromBoardWritingMode()
        {
        }

        protected SoftPenInputFromBoardWritingMode(ModeSettings modeSettings) : base(modeSettings)
        {
        }

        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new SoftPenInputFromBoardDynamicRenderer(inkCanvas);
        }
    }
}
