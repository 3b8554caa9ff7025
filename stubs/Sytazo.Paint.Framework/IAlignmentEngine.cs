// Stand-in for Sytazo.Paint.Framework.IAlignmentEngine (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IAlignmentEngine
    {
    }
}
