/*
 * Base for the statement parsers. Each subclass reads its arguments with the shared helpers, which
 * scan from a ref index and leave it where the consumed number ends, so successive calls chain
 * through the text. ReadDouble is the single primitive; ReadPoint, ReadSize and ReadBoolean are
 * built on it, consuming two, two and one numbers.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;


namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    /// 用于描述各种语法的父类, 这个类型描述了一个语句的解释算法.
    /// </summary>
    internal abstract class PathSyntax
    {
        /// <summary>
        /// 对语句进行解释.
        /// </summary>
        /// <param name="context">语句解释的上下文, 使用它告诉 <see cref="IPathSyntaxVisitor"/> 当前在分析哪个语句.</param>
        /// <param name="parsingIndex">当前解释器分析的索引下标, 子类必须准确的将它指向下一个语句的开头.</param>
        /// <param name="visitor">指定的解释器.</param>
        protected internal abstract void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor);

        protected static bool ReadBoolean(string originalText, ref int parsingIndex)
        {
            // Flags are read as numbers: 0.5 or more is true, so "1" gives true and "0" gives
            // false.
            var d = ReadDouble(originalText, ref parsingIndex);
            return d >= 0.5;
        }

        protected static Point ReadPoint(string originalText, ref int parsingIndex)
        {
            var x = ReadDouble(originalText, ref parsingIndex);
            var y = ReadDouble(originalText, ref parsingIndex);
            return new Point(x, y);
        }

        protected static Size ReadSize(string originalText, ref int parsingIndex)
        {
            var x = ReadDouble(originalText, ref parsingIndex);
            var y = ReadDouble(originalText, ref parsingIndex);
            return new Size(x, y);
        }

        protected static double ReadDouble(string originalText, ref int parsingIndex)
        {
            // count is the length of the current run of number characters; parsingIndex is
            // advanced past leading separators so it marks where the run starts.
            var count = 0;
            for (var i = parsingIndex; i < originalText.Length; i++)
            {
                var isBreak = false;
                var c = originalText[i];
                if (IsNumberChar(c))
                {
                    count++;
                }
                else
                {
                    if (count == 0)
                    {
                        // 空格干扰, 应当跳过.
                        parsingIndex++;
                    }
                    else
                    {
                        isBreak = true;
                    }
                }

                var isLastIndex = i == originalText.Length - 1;

                if (isBreak || isLastIndex)
                {
                    // Example: "L 10,20" from index 1 skips the space (parsingIndex 2), counts
                    // "10", breaks on ',' at 4 and returns 10 with the index at 4; the next call
                    // skips ',' and reads "20" up to the end, leaving the index at 7.
                    var span = originalText.AsSpan(parsingIndex, count);

                    // Invariant culture with Float style makes '.' the decimal point; a run that
                    // does not parse yields 0.
                    var result = double.TryParse(span, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var d)
                        ? d : 0;

                    // 读到末尾时越过最后一个字符; 遇到非数字字符时停在该字符上, 以便后续解析.
                    var addParsingIndex = !isBreak && isLastIndex;
                    parsingIndex = addParsingIndex ? i + 1 : i;

                    return result;
                }
            }

            // Reached only when the scan starts at or past the end; the index is left unchanged.
            return 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static bool IsNumberChar(char c)
        {
            // Only uppercase 'E' counts as an exponent marker.
            return char.IsDigit(c) || c is '-' or '.' or '+' or 'E';
        }
    }
}
