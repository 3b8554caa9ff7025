// Stand-in for Sytazo.Paint.Framework.IExtensionCloneable (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IExtensionCloneable
    {
        void CloneFinalState();
    }
}
