using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// 几何图形表达式 V 命令的解释器, 它用于描述一个纵向的直线, 与 H 不同的是 H 命令是横向移动, V 命令是纵向移动.
    /// </summary>
    /// <remarks>
    /// V 命令解释器的语法格式为: V y/v y.
    /// V 命令需要调用者自行决定是绝对还是相对, 小写表示相对 Y 轴坐标移动, 大写表示绝对 Y 轴坐标移动.
    /// </remarks>
    internal sealed class VSyntax : PathSyntax
    {
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var s = context.OriginalText;

            // Reads a single number, so "V 5 6" reports two V calls, with y 5 and then y 6.
            var y = ReadDouble(s, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.V(in context, y);
        }
    }
}
