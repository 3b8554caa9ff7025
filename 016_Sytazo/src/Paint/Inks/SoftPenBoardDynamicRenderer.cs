/*
 * Keeps the hard-pen point handling and board transform and swaps in a soft-pen stroke tip
 * builder.
 */
namespace Sytazo.Paint.Inks
{
    public class SoftPenBoardDynamicRenderer : HardPenBoardDynamicRenderer
    {
        public SoftPenBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
        {
        }

        public override InkStrokeTipBuilder GetInkStrokeTipBuilder()
        {
            return new SoftPenInkStrokeTipBuilder();
        }
    }
}
