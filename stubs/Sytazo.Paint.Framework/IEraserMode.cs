// Stand-in for Sytazo.Paint.Framework.IEraserMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Marks a mode that erases.
    /// </summary>
    public interface IEraserMode
    {
    }
}
