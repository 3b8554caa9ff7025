// Stand-in for Sytazo.Paint.Framework.Operations.CombinationOperation (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Several operations undone and redone as one step.
    /// </summary>
    public class CombinationOperation : IOperation
    {
        public CombinationOperation(params IOperation[] operations) => Operations = operations;

        public IReadOnlyList<IOperation> Operations { get; }

        public void Undo()
        {
            foreach (var operation in Operations.Reverse())
            {
                operation.Undo();
            }
        }

        public void Redo()
        {
            foreach (var operation in Operations)
            {
                operation.Redo();
            }
        }
    }
}
