using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// 几何语法 S 语句的解释器.
    /// </summary>
    /// <remarks>
    /// S 命令用于描述平滑的三次贝塞尔曲线, 在空间上需要 2 个点, 从三次曲线的解释器 <see cref="CSyntax"/> 来看,
    /// 三次贝塞尔曲线是需要起点坐标, 终点坐标与两个控制点坐标的, 它的解释器是 C 命令.
    /// S 命令纠正了 C 命令每一次都需要设置两个控制点的缺陷, 并且 S 命令仅仅需要本次的终点坐标, 与本次的控制点坐标,
    /// 至于本次的起点坐标, 那么可以根据上一次的绘制终点坐标来解析.
    ///
    /// 解析格式为 S x2 y2 x y/s x2 y2 x y.
    /// </remarks>
    internal sealed class SSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // 与 C 不同点在于: S 有一个可省略的默认的控制点坐标, 但是其他的参数不能省略.
            var controlPoint = ReadPoint(s, ref parsingIndex);
            // Reads four numbers in the order x2, y2, x, y, the same count as Q.
            var endPoint = ReadPoint(s, ref parsingIndex);

            // visitor 自行实现对可省略控制点坐标的逻辑.
            context.Length = parsingIndex - context.StartIndex;
            // Both points are passed to the visitor exactly as read from the text.
            visitor.S(in context, controlPoint, endPoint);
        }
    }
}
