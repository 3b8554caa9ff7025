/*
 * Parses path mini-language text into calls on an IPathSyntaxVisitor. Visit walks the string with
 * one index: a command letter found in SegmentParsers selects a PathSyntax that reads its
 * arguments and moves the index past them. Number characters with no letter in front reuse the
 * last selected parser, so repeated argument groups repeat the command. Anything else is skipped
 * as a separator. The visitor gets Start before and Complete after all statements, and one
 * CommandContext, rewritten per statement, carries its start, length and command letter.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages
{
    /// <summary>
    /// 几何表达式语义解析器.
    /// </summary>
    public static class MiniLanguageParser
    {
        /// <summary>
        /// 储存 F xxx 表达式的解析器.
        /// </summary>
        private static readonly Dictionary<char, PathSyntax> SegmentParsers = new()
        {
            { 'F', new FSyntax() },
            { 'f', new FSyntax() },
            { 'M', new MSyntax() },
            { 'm', new MSyntax() },
            { 'L', new LSyntax() },
            { 'l', new LSyntax() },
            { 'H', new HSyntax() },
            { 'h', new HSyntax() },
            { 'V', new VSyntax() },
            { 'v', new VSyntax() },
            { 'C', new CSyntax() },
            { 'c', new CSyntax() },
            { 'Q', new QSyntax() },
            { 'q', new QSyntax() },
            { 'S', new SSyntax() },
            { 's', new SSyntax() },
            { 'T', new TSyntax() },
            { 't', new TSyntax() },
            { 'A', new ASyntax() },
            { 'a', new ASyntax() },
            { 'Z', new ZSyntax() },
            { 'z', new ZSyntax() },
        };

        /// <summary>
        /// 解析几何图形表达式.
        /// </summary>
        /// <param name="pathData">几何图形表达式的原文本.</param>
        /// <param name="visitor">负责解释几何图形的访问/解释器.</param>
        public static void Visit(string pathData, IPathSyntaxVisitor visitor)
        {
            if (visitor == null)
            {
                throw new ArgumentNullException(nameof(visitor));
            }

            // The CommandContext constructor throws on null text, so a null pathData fails here
            // before Start is called.
            var context = new CommandContext(pathData);
            // Stays null until the first command letter, so numbers before any command are skipped
            // without reporting anything.
            PathSyntax commandProcessor = null;
            visitor.Start(in context);

            var index = 0;
            while (true)
            {
                if (index >= pathData.Length)
                {
                    break;
                }

                var commandChar = pathData[index];

                // Reset per statement; the chosen parser sets Length once it has read its
                // arguments.
                context.StartIndex = index;
                context.Length = 0;

                // 判断是否是新的解析语句. 如果是, 那么新建一个解析器执行对应的解析行为,
                // 否则认为上一条解析命令没有执行完毕, 那么继续使用上一个解析器进行剩余行为的解析.
                if (SegmentParsers.TryGetValue(commandChar, out var processor))
                {
                    // Remembered so that following bare numbers repeat this command, e.g. "L 1 2 3
                    // 4" gives two L calls with points (1,2) and (3,4).
                    commandProcessor = processor;

                    // 跳过命令字符的检测 以及 设置当前命令字符
                    index++;
                    context.Command = commandChar;
                    // 执行解析
                    processor.Parse(ref context, ref index, visitor);
                    // Pairs after a move are implicit lines: "M 1 2 3 4" reports M then L.
                    if (commandChar == 'M' || commandChar == 'm')
                    {
                        // Letter case is kept, so a relative m turns the following pairs into
                        // relative l statements.
                        context.Command = commandChar == 'M' ? 'L' : 'l';
                        commandProcessor = SegmentParsers[context.Command];
                    }
                }
                else
                {
                    // 逗号与空格以及数字等字符开放的解析.
                    if (PathSyntax.IsNumberChar(commandChar))
                    {
                        var lastIndex = index;
                        commandProcessor?.Parse(ref context, ref index, visitor);
                        // Guarantees progress when nothing was consumed, e.g. a number before any
                        // command, where commandProcessor is null and the index would otherwise
                        // never move.
                        if (index == lastIndex)
                        {
                            index++;
                        }
                    }
                    else
                    {
                        // 这里对应的是一般是空格或者是逗号, 跳过这些废数据的检测即可.
                        index++;
                    }
                }
            }

            visitor.Complete();
        }
    }
}
