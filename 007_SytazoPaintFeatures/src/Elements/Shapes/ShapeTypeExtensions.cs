/*
 * Classifies shape types as single-line by looking them up in a fixed set.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Features.Elements.Shapes;

public static class ShapeTypeExtensions
{
    /// <summary>
    /// Seven types count as single-line, including the block arrows ArrowEnd, ArrowStartEnd and
    /// ArrowSwallow. Any type not listed, including enum values added later, returns false.
    /// </summary>
    private static readonly HashSet<ShapeType> SingleLineTypeSet = new HashSet<ShapeType>
    {
        ShapeType.Line,
        ShapeType.LineArrowEnd,
        ShapeType.LineArrowStartEnd,
        ShapeType.ArrowEnd,
        ShapeType.ArrowStartEnd,
        ShapeType.ArrowSwallow,
        ShapeType.FreeLine
    };

    /// <summary>
    /// 判断是否为单线类型的图形。
    /// </summary>
    /// <param name="type">图形类型。</param>
    /// <returns>如果为单线类型的图形，则返回 <see langword="true"/>；否则，返回 <see langword="false"/>。</returns>
    public static bool IsSingleLine(this ShapeType type)
    {
        return SingleLineTypeSet.Contains(type);
    }
}
