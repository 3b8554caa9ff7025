using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// 几何语法表达式 T 语句的解释器.
    /// </summary>
    /// <remarks>
    /// T 命令解释器用于解释平滑的二次贝塞尔曲线, T 命令与 S 命令类似, T 命令的解释器是通过二次贝塞尔曲线的解释器 Q 而得来.
    /// 与 S 命令类似, T 命令也是纠正了二次贝塞尔曲线 Q 需要传入 2 个点坐标的缺陷, 它只需要一个终点坐标即可,
    /// 至于中间的控制坐标, 则是可以省略, 具体效果是通过上一个闭合图形的终点来确定.
    ///
    /// T 命令的解释器的格式为 T x y/t x y.
    /// </remarks>
    internal sealed class TSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // Reads only the end point, two numbers. The parser reruns this syntax for each
            // further pair, as in "T 1 2 3 4".
            var endPoint = ReadPoint(s, ref parsingIndex);

            // visitor 自行实现对可省略控制点坐标的逻辑.
            context.Length = parsingIndex - context.StartIndex;
            visitor.T(in context, endPoint);
        }
    }
}
