// Stand-in for Sytazo.Paint.Framework.ModeSettings (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Behaviour of the board while a mode is on.
    /// </summary>
    public partial class ModeSettings
    {
        public bool IsTouchCursorVisible { get; set; } = true;
    }
}
