// Stand-in for Sytazo.Paint.Framework.IElementInitialize (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IElementInitialize
    {
        void OnInitialized(ElementInitializingContext context);
    }
}
