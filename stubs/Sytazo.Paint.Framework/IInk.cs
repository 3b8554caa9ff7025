// Stand-in for Sytazo.Paint.Framework.IInk (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Marks an element that is ink.
    /// </summary>
    public interface IInk
    {
    }
}
