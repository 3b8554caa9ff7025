using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// 几何图形表达式 Z 命令的解释器.
    /// </summary>
    /// <remarks>
    /// Z 命令是终止一个几何图形, 它的语法比较简单, 格式为: Z/z.
    /// 后面无需跟任何的浮点数据, 原理就是将笔刷离开画板.
    /// </remarks>
    internal sealed class ZSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            // Length covers the letter only. The index is not advanced, because the parser has
            // already stepped past the letter.
            context.Length = 1;
            visitor.Z(in context);
        }
    }
}
