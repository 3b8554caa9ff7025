/*
 * Builds a short grouping key for an exception. The key is a readable prefix made from the type
 * and message, followed by the first 8 hex characters of a SHA-256 hash over stack or type
 * information, so exceptions with the same message thrown from the same place get the same key.
 */
using System;
using System.Linq;
using System.Text;
using Sytazo.DotNet.DataCollection.Utils;

namespace Sytazo.DotNet.DataCollection.Generators
{
    public class StackTraceDigestGenerator
    {
        /// <summary>
        /// 通过 Exception 生成 
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public virtual string FromException(Exception? exception, string message = "")
        {
            if (exception is AggregateException aggregateException)
            {
                // Uses the full type names of the direct inner exceptions, without flattening. The
                // key is "AggregateException", then the first inner message cut to 10 characters,
                // then 8 hash characters.
                var aggregateExceptionInfo = aggregateException.InnerExceptions.Aggregate(string.Empty, (s, e) => s + e.GetType().FullName);
                return "AggregateException" + aggregateException.InnerExceptions.FirstOrDefault()?.Message.SubstringSafe(0, 10) + LogDataHelper.ComputeSha256Hash(aggregateExceptionInfo).SubstringSafe(0, 8);
            }
            
            string baseInfo = exception.GetType().Name + (exception.Message ?? string.Empty) + message.SubstringSafe(0, 10);
            if (exception.StackTrace == null)
            {
                string noStackTraceDigest = LogDataHelper.ComputeSha256Hash((exception.Message ?? string.Empty) + message);
                return baseInfo + noStackTraceDigest.SubstringSafe(0, 8);
            }

            // Splitting on both '\r' and '\n' leaves empty entries between CRLF pairs, which the
            // filter drops. Only the top 3 lines of this exception and of its inner exception feed
            // the hash.
            var lines = exception.StackTrace.Split('\r', '\n').Where(s =>
                !string.IsNullOrWhiteSpace(s)).ToList();
            if (lines.Count > 3)
            {
                lines = lines.Take(3).ToList();
            }

            if (exception.InnerException?.StackTrace != null)
            {
                var innerExceptionLines = exception.InnerException.StackTrace.Split('\r', '\n').Where(s =>
                    !string.IsNullOrWhiteSpace(s)).ToList();
                lines.AddRange(innerExceptionLines.Count > 3 ? innerExceptionLines.Take(3) : innerExceptionLines);
            }

            var builder = new StringBuilder();
            lines.ForEach(s => builder.AppendLine(s));
            return baseInfo + LogDataHelper.ComputeSha256Hash(builder.ToString()).SubstringSafe(0, 8);
        }
    }
}
