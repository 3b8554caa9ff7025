// Stand-in for Sytazo.Paint.Framework.Level.ILevelManager (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// Reads the z order of elements.
    /// </summary>
    public interface ILevelManager
    {
        Element? GetUpLevelElement(Element element);

        int Compare(Element x, Element y);
    }
}
