// Stand-in for Sytazo.Paint.Framework.IElementSaveInfoProvider (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IElementSaveInfoProvider
    {
        ElementSaveInfo GetSaveInfo();

        void SetSaveInfo(ElementSaveInfo saveInfo);
    }
}
