// Stand-in for Sytazo.Paint.Framework.InsertAction (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Where a new element goes among the levels: at the place of another one, or on top.
    /// </summary>
    public enum InsertAction
    {
        Insert,
        Append,
    }
}
