// Stand-in for Sytazo.Paint.Framework.ElementHitTestLevel (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public enum ElementHitTestLevel
    {
        Current,
        Surface,
        Body,
    }
}
