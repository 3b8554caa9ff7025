using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// 几何图形表达式 L 指令解释器.
    /// </summary>
    /// <remarks>
    /// L x y/l x y, 它用于描述折线(笔刷离开画板)到 X Y 这个点中间经历的线段数据, 这个需要配合 <see cref="MSyntax"/> 使用.
    /// </remarks>
    internal sealed class LSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;
            // Reads exactly two numbers. Each further pair is handled by the parser calling this
            // syntax again.
            var point = ReadPoint(s, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.L(in context, point);
        }
    }
}
