// Stand-in for Sytazo.Paint.Framework.CustomCursors (the maker's whiteboard framework).
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Cursors of the board's handles.
    /// </summary>
    public static class CustomCursors
    {
        public static Cursor GetCursor(CursorStyle style) => style switch
        {
            CursorStyle.ChangeOrigin => Cursors.Cross,
            CursorStyle.ClosedHand => Cursors.SizeAll,
            CursorStyle.MoveCorner => Cursors.Hand,
            _ => Cursors.Arrow
        };
    }
}
