/*
 * Undoable insertion of a slide into a board at a fixed index. Redo inserts the slide there, and
 * undo deletes it.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Norvavan.PhotoShows;

internal class InsertSlideOperation : SlideOperationBase
{
    private readonly Board _board;
    private readonly int _index;
    private Slide _slide;

    /// <summary>
    /// slide.Id is read in the base call, so a null slide fails there, before board is checked.
    /// </summary>
    public InsertSlideOperation(Board board, Slide slide, int index) : base(slide.Id)
    {
        _board = board ?? throw new ArgumentNullException(nameof(board));
        _index = index;
        _slide = slide;
    }

    protected override void OnRedo()
    {
        _board.InsertAt(_slide, _index);
    }

    protected override void OnUndo()
    {
        _board.Delete(_slide);
    }
}
