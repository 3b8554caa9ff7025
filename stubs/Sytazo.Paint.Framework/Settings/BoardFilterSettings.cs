// Stand-in for Sytazo.Paint.Framework.Settings.BoardFilterSettings (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// Settings of a board filter (mode switcher).
    /// </summary>
    public abstract class BoardFilterSettings : BoardSettings
    {
        public bool IsEnabled { get; set; } = true;
    }
}
