// Stand-in for Sytazo.Paint.Framework.Operations.IBoardOperation (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// An operation that needs the board it is undone on.
    /// </summary>
    public interface IBoardOperation
    {
        Board? Board { get; set; }
    }
}
