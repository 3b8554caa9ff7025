/*
 * Internal edge alignment choice of start, center or end, numbered 0 to 2.
 */
namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 边缘对齐方式
    /// </summary>
    internal enum EdgeAlignType
    {
        Start = 0,
        Center = 1,
        End = 2,
    }
}
