// Stand-in for Sytazo.Paint.Framework.IPaintInitializer (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IPaintInitializer
    {
        void Initialize();

        void Initialize(Board board);
    }
}
