// Stand-in for Sytazo.Paint.Framework.IUIItemExecutionContext (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// What a toolbar item runs against.
    /// </summary>
    public interface IUIItemExecutionContext
    {
    }
}
