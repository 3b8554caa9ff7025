/*
 * Angles run clockwise from CenterTop at 0: CenterRight is 90, CenterBottom 180 and CenterLeft
 * 270, with the corners in between. None is -1, outside that range.
 */
namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 选择框的角的类型，值为其所在方向的角度
    /// </summary>
    public enum CornerType
    {
        LeftTop = 315,
        RightTop = 45,
        LeftBottom = 225,
        RightBottom = 135,
        CenterTop = 0,
        CenterLeft = 270,
        CenterRight = 90,
        CenterBottom = 180,
        None = -1
    }
}
