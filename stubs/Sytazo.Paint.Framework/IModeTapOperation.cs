// Stand-in for Sytazo.Paint.Framework.IModeTapOperation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IModeTapOperation
    {
        void OnTap(ModeInputEventArgs e);
    }
}
