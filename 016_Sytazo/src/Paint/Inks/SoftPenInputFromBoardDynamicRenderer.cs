// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 软笔模拟器
    /// </summary>
    public class SoftPenInputFromBoardDynamicRenderer : HardPenInputFromBoardDynamicRenderer
    {
        public SoftPenInputFromBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
        {
        }

        /// <summary>
        /// Replaces the inherited tip builder with a soft-pen one; the board matrix and the rest of
        /// the rendering come from the base renderer.
        /// </summary>
        public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
        {
            return new SoftPenInkStrokeTipBuilder();
        }
    }
}
