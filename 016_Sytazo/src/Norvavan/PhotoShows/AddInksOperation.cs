/*
 * Undoable record of inks added to a slide. Undo removes only the inks still on the slide, and
 * redo puts back only the missing ones before realigning them with the slide's main element.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Norvavan.PhotoShows;

internal class AddInksOperation : PhotoShowsNonMainElementsOperation<Ink>
{
    public AddInksOperation(string operationId, Slide slide, IEnumerable<Ink> inks)
        : base(operationId, slide, inks)
    {
    }

    public IReadOnlyList<Ink> Inks => GetElements();

    protected override void OnUndo()
    {
        var slide = GetSlide();
        var inks = this.GetElements().Where(x => slide.Contains(x)).ToArray();
        slide.Remove(inks);
    }

    protected override void OnRedo()
    {
        var slide = GetSlide();
        var inks = this.GetElements().Where(x => !slide.Contains(x)).ToArray();
        slide.Add(inks);

        // This runs after the add, so the re-added inks take the main element's transform change
        // as the base class computes it.
        this.TransformTheNonMainElements();
    }
}
