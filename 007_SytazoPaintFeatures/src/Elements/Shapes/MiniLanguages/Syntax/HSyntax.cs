using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// H 语句解析器.
    /// </summary>
    /// <remarks>
    /// H 语句解析器负责处理几何图形里的横线, 一个横线的开始坐标可以通过上一个点读取.
    /// 解析格式为: H x/h x.
    /// </remarks>
    internal sealed class HSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // 对于 H 语句而言, 没有上一个点的坐标, 什么事都干不了.
            var x = ReadDouble(s, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            // Absolute versus relative x is left to the visitor, which can tell H from h by
            // context.Command.
            visitor.H(in context, x);
        }
    }
}
