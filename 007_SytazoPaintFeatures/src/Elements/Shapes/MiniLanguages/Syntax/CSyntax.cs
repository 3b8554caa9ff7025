/*
 * Reads a cubic Bézier statement as three points, two control points then the end point, records
 * how much text it consumed and reports them to the visitor's C.
 */
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// C 语句的分析器.
    /// </summary>
    /// <remarks>
    /// C 语句分析器可以解析为 "C 174,41.29 182.84,48.15 191,50.5" 这样的三次贝塞尔曲线数据(三个点坐标).
    /// </remarks>
    internal sealed class CSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // 三次贝塞尔曲线有三个参数顶点
            var c1 = ReadPoint(s, ref parsingIndex);
            var c2 = ReadPoint(s, ref parsingIndex);
            var endPoint = ReadPoint(s, ref parsingIndex);

            // Length runs from StartIndex, which is the letter or the first number of a repeated
            // group, to where the last ReadDouble stopped.
            context.Length = parsingIndex - context.StartIndex;
            visitor.C(in context, c1, c2, endPoint);
        }
    }
}
