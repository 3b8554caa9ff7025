// Stand-in for Sytazo.Paint.Framework.IModeHitTestProvider (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IModeHitTestProvider
    {
        Element Element { get; }
    }
}
