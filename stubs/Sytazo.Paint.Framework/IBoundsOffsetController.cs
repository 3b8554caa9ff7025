// Stand-in for Sytazo.Paint.Framework.IBoundsOffsetController (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Grows an element's bounds by what its frame or shadow adds.
    /// </summary>
    public interface IBoundsOffsetController
    {
        Rect Adjust(Rect bounds, object? info);
    }
}
