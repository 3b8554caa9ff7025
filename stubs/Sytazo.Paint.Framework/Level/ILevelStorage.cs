// Stand-in for Sytazo.Paint.Framework.Level.ILevelStorage (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// Holds the z order of elements.
    /// </summary>
    public interface ILevelStorage : ILevelManager
    {
        void AddElement(Element element);
    }
}
