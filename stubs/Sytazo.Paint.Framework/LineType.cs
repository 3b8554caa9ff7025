// Stand-in for Sytazo.Paint.Framework.LineType (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum LineType
    {
        None,
        Normal,
        Solid,
        Sold = Solid,
        Dash,
        Dot,
        Long,
        DashDot,
        DotDash,
        LargeDash,
        LongDash,
        DashDotLine,
        DashLine,
        DotLine,
        PureLine,
        DoubleArrow,
        LeftRightArrow,
        RightLeftArrow,
        DotDashDoubleArrow,
        DotDashLeftArrow,
        DotDashRightArrow,
        OpenArrowBeginDashLine,
        OpenArrowBeginLine,
        OpenArrowDoubleDashLine,
        OpenArrowDoubleLine,
        OpenArrowEndDashLine,
        OpenArrowEndLine,
    }
}
