// Stand-in for Sytazo.Paint.Framework.Operations.BoardOperationBase (the maker's whiteboard framework).
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// An undoable change to the board itself (scale, offset...).
    /// </summary>
    public abstract class BoardOperationBase : IOperation
    {
        protected BoardOperationBase(Board board) => Board = board;

        public Board Board { get; }

        public void Undo() => OnUndo();

        public void Redo() => OnRedo();

        protected abstract void OnUndo();

        protected abstract void OnRedo();
    }
}
