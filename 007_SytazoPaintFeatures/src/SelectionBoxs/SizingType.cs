namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 组合选择框角控件的操作类型
    /// </summary>
    public enum SizingType
    {
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
        Rotation
    }
}
