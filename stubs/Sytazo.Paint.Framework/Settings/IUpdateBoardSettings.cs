// Stand-in for Sytazo.Paint.Framework.Settings.IUpdateBoardSettings (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// Board settings that can take their values from another instance of the same type.
    /// </summary>
    public interface IUpdateBoardSettings
    {
        void UpdateBoardSettings(BoardSettings boardSettings);
    }
}
