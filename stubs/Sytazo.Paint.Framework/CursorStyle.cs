// Stand-in for Sytazo.Paint.Framework.CursorStyle (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum CursorStyle
    {
        None,
        ChangeOrigin,
        ClosedHand,
        MoveCorner,
    }
}
