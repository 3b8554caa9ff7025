// Stand-in for Sytazo.Paint.Framework.ITransformedBounds (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface ITransformedBounds
    {
        Rect TransformedBounds { get; }
    }
}
