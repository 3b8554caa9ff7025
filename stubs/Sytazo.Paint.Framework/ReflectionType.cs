// Stand-in for Sytazo.Paint.Framework.ReflectionType (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum ReflectionType
    {
        Empty = -1,
        None = 0,
        Normal,
    }
}
