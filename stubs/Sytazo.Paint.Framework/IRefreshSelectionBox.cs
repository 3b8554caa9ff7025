// Stand-in for Sytazo.Paint.Framework.IRefreshSelectionBox (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IRefreshSelectionBox
    {
        void OnRefresh();
    }
}
