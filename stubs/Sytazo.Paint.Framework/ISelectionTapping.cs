// Stand-in for Sytazo.Paint.Framework.ISelectionTapping (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface ISelectionTapping
    {
        void Tapped(ModeInputEventArgs e);
    }
}
