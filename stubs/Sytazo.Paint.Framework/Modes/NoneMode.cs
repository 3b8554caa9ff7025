// Stand-in for Sytazo.Paint.Framework.Modes.NoneMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Modes
{
    /// <summary>
    /// A mode that does nothing with the input.
    /// </summary>
    public class NoneMode : Mode
    {
    }
}
