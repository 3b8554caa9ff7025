// Stand-in for Sytazo.Paint.Framework.SelectionMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The mode in which input selects elements instead of drawing.
    /// </summary>
    public class SelectionMode : Mode
    {
    }
}
