namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


    /// <summary>
    /// M ... 语句解析器.
    /// </summary>
    /// <remarks>
    /// M 语句解析器的用法为 M x y/m x y, 其中  m 表示相对坐标, M 表示绝对坐标.
    /// 当然对于第一个 M 指令(开启一段折线的起始)来说, 本身是没有用的.
    /// 它用于与 L 配合开启图形的轮廓时配合使用, 表示此次的笔刷落下的点(图形的开始点).
    /// 比如一个 L 后面接着一个 M 就会导致图形轮廓无法连续.
    /// </remarks>
    internal sealed class MSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;
            var point = ReadPoint(s, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            // Absolute versus relative is not resolved here. The visitor reads context.Command to
            // tell M from m.
            visitor.M(in context, point);
        }
    }
}
