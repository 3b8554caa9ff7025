/*
 * Undoable removal of inks from a slide, the mirror of AddInksOperation. Redo removes the inks
 * still present, and undo re-adds the missing ones.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Norvavan.PhotoShows;

internal class RemoveInksOperation : PhotoShowsNonMainElementsOperation<Ink>
{
    public RemoveInksOperation(string operationId, Slide slide, IEnumerable<Ink> inks) : base(operationId, slide, inks)
    {
    }

    protected override void OnUndo()
    {
        var slide = GetSlide();
        var inks = GetElements().Where(x => !slide.Contains(x)).ToArray();
        slide.Add(inks);

        // This realigns the restored inks with the slide's main element after they are added back.
        this.TransformTheNonMainElements();
    }

    protected override void OnRedo()
    {
        var slide = GetSlide();
        var inks = GetElements().Where(x => slide.Contains(x)).ToArray();
        slide.Remove(inks);
    }
}
