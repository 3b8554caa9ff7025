// Stand-in for Sytazo.Paint.Framework.IElementSaveInfo (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IElementSaveInfo
    {
        IElementSaveInfoProvider ElementSaveInfoProvider { get; }
    }
}
