/*
 * An undo/redo step for a board pan or zoom. It stores the board scale and offset before and after
 * the gesture, and undo or redo assigns one stored pair back, scale first then offset.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features
{
  using System.Windows;

  // Undoable operation
  internal class ManipulationGestureOperation: BoardOperationBase
  {
    public ManipulationGestureOperation(Board board, double oldScale, Vector oldOffset, double newScale, Vector newOffset)
      : base(board)
    {
      _oldScale = oldScale;
      _oldOffset = oldOffset;
      _newScale = newScale;
      _newOffset = newOffset;
    }

    protected override void OnRedo()
    {
      Board.ContentScale = _newScale;
      Board.ContentOffset = _newOffset;
    }

    protected override void OnUndo()
    {
      Board.ContentScale = _oldScale;
      Board.ContentOffset = _oldOffset;
    }

    private readonly double _oldScale;
    private readonly Vector _oldOffset;
    private readonly double _newScale;
    private readonly Vector _newOffset;
  }
}
