/*
 * Fills in the derived fields of a LogData in place and returns the same object. Stack text and
 * digest are first taken from the exception, with its inner exception's appended. A StackTrace,
 * either supplied or built from the exception, then may replace the stack text, fills the digest
 * only when it is still unset, and sets the method digest. Description parts from the exception
 * and from AdditionInfo are appended after any existing description.
 */
using System;
using System.Diagnostics;
using Sytazo.DotNet.DataCollection.Generators;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.DotNet.DataCollection.Utils;

namespace Sytazo.DotNet.DataCollection.Filter
{
    /// <summary>
    /// 该日志过滤器在管线方向上，以LogData为蓝本，根据日志组装规则补全LogData无待固定的属性
    /// </summary>
    internal class PostLogDataFilter : ILogDataFilter
    {
        /// <summary>
        /// 堆栈摘要生成器
        /// </summary>
        public StackTraceDigestGenerator StackTraceDigestGenerator { get; }

        /// <summary>
        /// 描述生成器
        /// </summary>
        public DescriptionGenerator DescriptionGenerator { get; }

        /// <summary>
        /// 该日志过滤器在管线方向上，以LogData为蓝本，根据日志组装规则补全LogData无待固定的属性
        /// </summary>
        /// <param name="stackTraceDigestGenerator"></param>
        /// <param name="descriptionGenerator"></param>
        public PostLogDataFilter(StackTraceDigestGenerator stackTraceDigestGenerator, DescriptionGenerator descriptionGenerator)
        {
            StackTraceDigestGenerator = stackTraceDigestGenerator;
            DescriptionGenerator = descriptionGenerator;
        }

        /// <summary>
        /// 实现日志分析器的判断方法。特定意义的日志在该方法中会被做相应的处理并返回；不需要处理的日志对象会被原封不动地返回
        /// </summary>
        /// <param name="logData"></param>
        /// <returns></returns>
        public LogData Filter(LogData logData)
        {
            // A null entry is rejected here rather than returned unchanged, because the steps
            // below dereference it.
            if (logData == null)
                throw new ArgumentNullException(nameof(logData));
            return AppendInfo(logData);
        }

        /// <summary>
        /// 根据当前的日志信息，补全日志属性（如堆栈、描述等）
        /// </summary>
        /// <param name="logData"></param>
        /// <returns></returns>
        private LogData AppendInfo(LogData logData)
        {
            var description = "";
            if (logData.Exception != null)
            {
                logData.StackTraceMessage = logData.Exception.StackTrace;
                logData.StackTraceDigest = StackTraceDigestGenerator.FromException(logData.Exception, logData.Message);

                // Only one level of inner exception is added: its stack text follows a blank line
                // and its digest follows a ';' separator.
                if (logData.Exception.InnerException != null)
                {
                    logData.StackTraceMessage = logData.StackTraceMessage + $"\n\n{logData.Exception.InnerException.StackTrace}";
                    logData.StackTraceDigest = logData.StackTraceDigest + $";{StackTraceDigestGenerator.FromException(logData.Exception.InnerException, "")}";
                }

                description += DescriptionGenerator.FromException(logData.Exception);
            }

            // This runs after the exception block, so a StackTrace supplied by the caller is kept
            // and one is built from the exception only when none was given.
            if (logData.StackTrace == null && logData.Exception != null)
                logData.StackTrace = new StackTrace(logData.Exception);

            if (logData.StackTrace != null)
            {
                var stackTraceInfo = StackTraceHelper.CreateStackTraceInfo(logData.StackTrace);

                // A non-blank stack string from the helper overwrites the exception text set
                // above, including any inner exception part.
                if (!String.IsNullOrWhiteSpace(stackTraceInfo.Stack))
                    logData.StackTraceMessage = stackTraceInfo.Stack;
                // A blank digest, or one equal to LogDataBase.DefaultDigest ignoring case, counts
                // as unset; a digest taken from the exception is kept.
                if (String.IsNullOrWhiteSpace(logData.StackTraceDigest) || String.Equals(logData.StackTraceDigest, LogDataBase.DefaultDigest, StringComparison.OrdinalIgnoreCase))
                    logData.StackTraceDigest = stackTraceInfo.StackDigest;
                logData.MethodDigest = stackTraceInfo.MethodDigest;
            }

            if (logData.AdditionInfo != null)
                description += MessageBuilder.ToDescriptionString(logData.AdditionInfo);

            // A null Description concatenates as empty, so "abc" gives "\nabc", which TrimStart
            // turns into "abc"; with nothing to add, the result is an empty string.
            logData.Description = logData.Description + "\n" + description;
            logData.Description = logData.Description.TrimStart();

            return logData;
        }
    }
}
