/*
 * Plugs the brush renderer into the soft-pen writing mode; the strokes-collected override has an
 * empty body and does not call the base version.
 */
#region Using

using System;
using System.Windows.Ink;

#endregion

namespace Sytazo.Paint.Inks.BrushPen_
{
    /// <summary>
    ///     EN3的软笔，暂时没有完全实现。
    /// </summary>
    [Obsolete("EN3的软笔，暂时没有完全实现")]
    internal class BrushStrokePenWritingMode : SoftPenSlideWritingMode
    {
        #region Protected Methods

        protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new BrushStrokePenDynamicRenderer(inkCanvas);
        }

        protected override void InkCanvas_StrokesCollected(object sender, InkSynchronizer e)
        {
        }

        #endregion
    }
}
