// Stand-in for Sytazo.Paint.Framework.Level.ILevelContainer (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Level
{
    public interface ILevelContainer
    {
        ILevelManager LevelStorage { get; }
    }
}
