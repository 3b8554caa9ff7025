// Stand-in for Sytazo.Paint.Framework.Settings.CursorBoardSettings (the maker's whiteboard framework).
using System.Windows.Input;

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// Cursors the board shows.
    /// </summary>
    public class CursorBoardSettings : BoardSettings
    {
        public Cursor DragableCursor { get; set; } = Cursors.SizeAll;

        public Cursor DraggingCursor { get; set; } = Cursors.SizeAll;

        public Cursor RotateCursor { get; set; } = Cursors.Hand;
    }
}
