// Stand-in for Sytazo.Paint.Framework.Controls.Texts.CaretType (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public enum CaretType
    {
        Line,
        Block,
    }
}
