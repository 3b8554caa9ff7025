/*
 * Eraser mode whose only operation is the synchronous selection erase, which deletes inks only
 * after a callback confirms them.
 */
#nullable enable

using Sytazo.Paint.Framework;
namespace Sytazo.Paint.Inks
{
    public class SynchronousSelectEraseMode : CompositeMode, IEraserMode
    {
        public SynchronousSelectEraseMode()
        {
            ModeOperations.Add(new SynchronousSelectionEraseModeOperation());
        }
    }
}
