// Stand-in for Sytazo.Paint.Framework.PlaceholderType (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum PlaceholderType
    {
        None,
        Placeholder,
    }
}
