using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// 几何表达式 Q 命令的解释器.
    /// </summary>
    /// <remarks>
    /// Q control-point (x,y) end-point (x,y), 它用于描述一个二次贝塞尔曲线的路径数据.
    /// 它由 2 个坐标构成.
    /// </remarks>
    internal sealed class QSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // The control point comes first, then the end point, matching "Q x1 y1 x y".
            var c = ReadPoint(s, ref parsingIndex);
            var endPoint = ReadPoint(s, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.Q(in context, c, endPoint);
        }
    }
}
