// Stand-in for Sytazo.Paint.Framework.Settings.IPaintBoardInitializer (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Settings
{
    public interface IPaintBoardInitializer
    {
        void Initialize(Board board);
    }
}
