/*
 * A hard-pen writing mode that draws through the soft-pen renderer. The renderer starts with the
 * mode's current matrix, and UpdateBoardMatrix keeps it current afterwards.
 */
using System;

namespace Sytazo.Paint.Inks
{
    public class SoftPenBoardWritingMode : HardPenBoardWritingMode, IPenMode, IDisposable
    {
        public SoftPenBoardWritingMode()
        {
        }

        protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new SoftPenBoardDynamicRenderer(inkCanvas)
            {
                TransformFromBoard = TransformFromBoard,
            };
        }
    }
}
