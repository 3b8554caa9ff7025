// Stand-in for Sytazo.Documents.IUndoRedoTransaction (the maker's document/undo library).

namespace Sytazo.Documents
{
    /// <summary>
    /// Operations collected as one undo unit until committed or rolled back.
    /// </summary>
    public interface IUndoRedoTransaction : System.IDisposable
    {
        void Insert(IOperation operation);

        void Commit();

        void Rollback();
    }
}
