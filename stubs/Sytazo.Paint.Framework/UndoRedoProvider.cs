// Stand-in for Sytazo.Paint.Framework.UndoRedoProvider (the maker's whiteboard framework).
using System.Collections.Generic;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Undo history of a board.
    /// </summary>
    public class UndoRedoProvider : IUndoRedoProvider
    {
        private readonly Stack<IOperation> _undo = new Stack<IOperation>();
        private readonly Stack<IOperation> _redo = new Stack<IOperation>();

        public void Insert(IOperation operation)
        {
            _undo.Push(operation);
            _redo.Clear();
        }

        public IUndoRedoTransaction BeginTransaction() => new BoardUndoRedoTransaction(this);

        public bool Undo()
        {
            if (_undo.Count == 0)
            {
                return false;
            }

            var operation = _undo.Pop();
            operation.Undo();
            _redo.Push(operation);
            return true;
        }

        void IUndoRedoProvider.Undo(int levels)
        {
            for (int i = 0; i < levels && Undo(); i++)
            {
            }
        }

        public void ClearAll()
        {
            _undo.Clear();
            _redo.Clear();
        }

        public bool Redo()
        {
            if (_redo.Count == 0)
            {
                return false;
            }

            var operation = _redo.Pop();
            operation.Redo();
            _undo.Push(operation);
            return true;
        }
    }
}
