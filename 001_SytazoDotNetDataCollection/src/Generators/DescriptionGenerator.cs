/*
 * Turns an exception into multi-line text with one "name: value; " line per field, covering the
 * exception itself and one level of inner exceptions. AggregateExceptions are flattened so that
 * nested aggregates expand into their leaf exceptions. FromException is virtual, so a subclass can
 * change the format, and RunningLogger passes an instance of it to its post filter.
 */
using System;
using System.Text;

namespace Sytazo.DotNet.DataCollection.Generators
{
    public class DescriptionGenerator
    {
        /// <summary>
        /// 异常描述生成方式
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public virtual string FromException(Exception? exception)
        {
            if (exception == null)
            {
                return "";
            }
            var sb = new StringBuilder();
            AppendFormatField(sb, "exName", exception.GetType().FullName);
            AppendFormatField(sb, "exMessage", exception.Message);
            AppendFormatField(sb, "exStackTrace", exception.StackTrace);

            // An aggregate is handled here rather than through InnerException, because its
            // InnerException is only the first of its children. Flatten lists every leaf: for
            // example, an aggregate of (A, aggregate of (B, C)) yields A, B and C.
            if ((exception as AggregateException) is { } ex)
            {
                sb.AppendLine();
                foreach (Exception e in ex.Flatten().InnerExceptions)
                {
                    if (e == null)
                    {
                        continue;
                    }

                    AppendFormatField(sb, "innerExName", e.GetType().FullName);
                    AppendFormatField(sb, "innerExMessage", e.Message);
                    AppendFormatField(sb, "innerExStackTrace", e.StackTrace);
                }
            }
            else if (exception.InnerException != null)
            {
                sb.AppendLine();
                AppendFormatField(sb, "innerExName", exception.InnerException.GetType().FullName);
                AppendFormatField(sb, "innerExMessage", exception.InnerException.Message);
                AppendFormatField(sb, "innerExStackTrace", exception.InnerException.StackTrace);

                if ((exception.InnerException as AggregateException) is { } ex2)
                {
                    sb.AppendLine();
                    foreach (Exception e in ex2.Flatten().InnerExceptions)
                    {
                        if (e == null)
                        {
                            continue;
                        }

                        AppendFormatField(sb, "innerExName", e.GetType().FullName);
                        AppendFormatField(sb, "innerExMessage", e.Message);
                        AppendFormatField(sb, "innerExStackTrace", e.StackTrace);
                    }
                }
            }

            sb.AppendLine();

            return sb.ToString();
        }

        private void AppendFormatField(StringBuilder stringBuilder, string fieldName, string fieldValue)
        {
            // A null value, such as the StackTrace of an exception that was never thrown, prints
            // as an empty value.
            stringBuilder.AppendLine($"{fieldName}: {fieldValue}; ");
        }
    }
}
