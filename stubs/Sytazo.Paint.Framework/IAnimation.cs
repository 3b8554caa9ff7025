// Stand-in for Sytazo.Paint.Framework.IAnimation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IAnimation
    {
        Element Owner { get; set; }
    }
}
