// Stand-in for Sytazo.Paint.Framework.ISlideLayeredOperator (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface ISlideLayeredOperator
    {
        Rect Bounds { get; set; }
    }
}
