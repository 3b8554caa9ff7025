// Stand-in for Sytazo.Paint.Framework.IUndoRedoProvider (the maker's whiteboard framework).
using Sytazo.Documents;

namespace Sytazo.Paint.Framework
{
    public interface IUndoRedoProvider
    {
        void Insert(IOperation operation);

        IUndoRedoTransaction BeginTransaction();

        void Undo(int levels = 1);

        bool Redo() => false;

        void ClearAll();
    }
}
