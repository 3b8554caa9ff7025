using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// A 语句的解析器.
    /// </summary>
    /// <remarks>
    /// A rx ry x-axis-rotation large-arc-flag sweep-flag x y 语句解析器.
    /// </remarks>
    internal sealed class ASyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // 对于几何结构中的 Size 属性, RotationAngle 等值的解释, 参见:
            // https://stackoverflow.com/questions/70978751/explaining-parameters-in-svgs-a-command-within-wpf
            var size = ReadSize(s, ref parsingIndex);
            // 注意, 椭圆旋转角度范围在 0-360 之间.
            var rotationAngle = ReadDouble(s, ref parsingIndex);
            // Flags go through ReadBoolean, where any value of 0.5 or more is true. So "1" gives
            // true and "0" gives false.
            var isLargeArc = ReadBoolean(s, ref parsingIndex);
            var isClockwise = ReadBoolean(s, ref parsingIndex);
            var endPoint = ReadPoint(s, ref parsingIndex);

            // Length runs from the command letter to just past the last number read.
            context.Length = parsingIndex - context.StartIndex;
            visitor.A(in context, size, rotationAngle, isLargeArc, isClockwise, endPoint);
        }
    }
}
