// Stand-in for Sytazo.Documents.IOperation (the maker's document/undo library).

namespace Sytazo.Documents
{
    /// <summary>
    /// One undoable step.
    /// </summary>
    public interface IOperation
    {
        void Undo();

        void Redo();
    }
}
