using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// F 语句的解析器.
    /// </summary>
    /// <remarks>
    /// F 语句解析器用于处理图形的交集属性. 判断 GeometryVisitor 到底使用什么交集覆盖算法.
    /// 语法格式为 F x.
    /// 如果 x == 0, 那么使用 FillRule.EvenOdd 算法.
    /// 如果 x == 1, 那么使用 FillRule.Nonzero 算法.
    /// </remarks>
    internal sealed class FSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // "F0" reads false and becomes even-odd, and "F1" reads true and becomes Nonzero. Any
            // value of 0.5 or more counts as 1.
            var isEvenOddOtherwiseNonzero = !ReadBoolean(s, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.F(in context, isEvenOddOtherwiseNonzero);
        }
    }
}
