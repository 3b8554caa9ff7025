// Stand-in for Sytazo.Paint.Framework.Controls.Texts.BorderType (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Controls.Texts
{
    public enum BorderType
    {
        None,
        NoBorder,
        Normal,
        Dash,
        DotDash,
        LongDash,
    }
}
