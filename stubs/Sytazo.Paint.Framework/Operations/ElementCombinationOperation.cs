// Stand-in for Sytazo.Paint.Framework.Operations.ElementCombinationOperation (the maker's whiteboard framework).
using System.Collections.Generic;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Several operations undone and redone as one.
    /// </summary>
    public class ElementCombinationOperation : ElementOperationBase
    {
        private readonly IList<IOperation> _operations;

        public ElementCombinationOperation(Slide slide, IList<IOperation> operations) : base(slide.Id) => _operations = operations;

        protected override void OnUndo()
        {
            for (var i = _operations.Count - 1; i >= 0; i--)
            {
                _operations[i].Undo();
            }
        }

        protected override void OnRedo()
        {
            foreach (var operation in _operations)
            {
                operation.Redo();
            }
        }
    }
}
