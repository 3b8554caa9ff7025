/*
 * Three line-end lengths, from small to large, numbered 0 to 2; LineEndWidth uses the same scale.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 线头的长度
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum LineEndLength
    {
        Small = 0,
        Medium = 1,
        Large = 2
    }
}
