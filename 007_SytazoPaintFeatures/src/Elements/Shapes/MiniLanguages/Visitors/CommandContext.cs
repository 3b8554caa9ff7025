using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors
{
    /// <summary>
    /// 几何图形解释表达式的上下文, 这是一个只读属性的值类型, 是用于描述当前正在解释的语句内容.
    /// 使用它可以找到该语句在原语言的开头索引, 结尾索引与语句的长度.
    /// </summary>
    public struct CommandContext
    {
        /// <summary>
        /// Each syntax gets the struct by ref and the visitor gets it by in, so the Length a syntax
        /// sets is what the visitor receives. The text must not be null, because StartIndex and
        /// Length index into it.
        /// </summary>
        public CommandContext(string originalText) : this()
        {
            OriginalText = originalText ?? throw new System.ArgumentNullException(nameof(originalText));
        }

        /// <summary>
        /// 获取当前解释的语句的解释源.
        /// </summary>
        public string OriginalText { get; }

        /// <summary>
        /// 获取当前解释的语句的开头索引.
        /// </summary>
        public int StartIndex { get; internal set; }

        /// <summary>
        /// 获取当前解释的语句的长度.
        /// </summary>
        public int Length { get; internal set; }

        /// <summary>
        /// 获取当前解释的语句的语法标识符.
        /// </summary>
        public char Command { get; internal set; }
    }
}
