// Stand-in for Sytazo.Paint.Framework.Operations.OperationEventArgs (the maker's whiteboard framework).
using System;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(IOperation operation) => Operation = operation;

        public IOperation Operation { get; }
    }
}
