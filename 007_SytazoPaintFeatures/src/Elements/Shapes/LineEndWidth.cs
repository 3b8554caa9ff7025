/*
 * Three line-end widths, from small to large, numbered 0 to 2, matching LineEndLength.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 线头的宽度
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum LineEndWidth
    {
        Small = 0,
        Medium = 1,
        Large = 2
    }
}
