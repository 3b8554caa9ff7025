/*
 * Dash styles numbered 0 to 11, and the last four members are aliases; for example, LongDash
 * equals LargeDash (4), so a switch cannot list an alias and its target as separate cases.
 */
namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>
    /// 虚线样式类型
    /// </summary>
    public enum DashStyleType
    {
        None = 0,
        Solid = 1,
        Dot = 2,
        Dash = 3,
        LargeDash = 4,
        DashDot = 5,
        LargeDashDot = 6,
        LargeDashDotDot = 7,
        SystemDash = 8,
        SystemDot = 9,
        SystemDashDot = 10,
        SystemDashDotDot = 11,
        LongDash = LargeDash,
        LongDashDot = LargeDashDot,
        DashDotDot = LargeDashDotDot,
        DashSmallGap = SystemDash
    }
}
