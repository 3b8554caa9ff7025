// Stand-in for Sytazo.Paint.Framework.Operations.IInjectBoardOperation (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// An operation that gets the board set before it is undone or redone.
    /// </summary>
    public interface IInjectBoardOperation
    {
        Board? Board { set; }
    }
}
