// Stand-in for Sytazo.Paint.Framework.ISelectionSensitive (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface ISelectionSensitive
    {
        void Selected();

        void Unselected();
    }
}
