// Stand-in for Sytazo.Paint.Framework.BoardUndoRedoTransaction (the maker's whiteboard framework).
using System.Collections.Generic;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Collects operations and inserts them into the board history as one step on commit.
    /// </summary>
    public class BoardUndoRedoTransaction : IUndoRedoTransaction
    {
        private readonly IUndoRedoProvider _provider;
        private readonly List<IOperation> _operations = new List<IOperation>();

        public BoardUndoRedoTransaction(IUndoRedoProvider provider) => _provider = provider;

        public int OperationCount => _operations.Count;

        public void Insert(IOperation operation) => _operations.Add(operation);

        public void Commit()
        {
            if (_operations.Count > 0)
            {
                _provider.Insert(new CompositeOperation(_operations.ToArray()));
            }

            _operations.Clear();
        }

        public void Dispose() => _operations.Clear();

        public void Rollback()
        {
            for (var i = _operations.Count - 1; i >= 0; i--)
            {
                _operations[i].Undo();
            }

            _operations.Clear();
        }

        private sealed class CompositeOperation : IOperation
        {
            private readonly IOperation[] _operations;

            public CompositeOperation(IOperation[] operations) => _operations = operations;

            public void Undo()
            {
                for (var i = _operations.Length - 1; i >= 0; i--)
                {
                    _operations[i].Undo();
                }
            }

            public void Redo()
            {
                foreach (var operation in _operations)
                {
                    operation.Redo();
                }
            }
        }
    }
}
