// Stand-in for Sytazo.Paint.Framework.Settings.DisposedMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// The mode a board gets when its mode is disposed while on: it does nothing.
    /// </summary>
    public class DisposedMode : Mode
    {
    }
}
