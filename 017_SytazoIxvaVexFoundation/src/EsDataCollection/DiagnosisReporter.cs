/*
 * Diagnosis records are built from a type pair plus either tags or a numeric value, then sent
 * through a two-step filter chain to the running logger. Both overloads end in Report(LogData). It
 * creates a CombineEsReporter per call with the shared exception-field filter, then a step that
 * marks the record as Diagnosis, fills blank category and type fields with "EMPTY" and stamps the
 * time. The numeric overload yields first, so its work continues after the caller has returned.
 */
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Generators;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Api.EsDataCollection;
using Sytazo.IxvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    internal class DiagnosisReporter : IEsDiagnosisReporter
    {
        public IRunningLogger RunningLogger { get; }
        private ExceptionTypeFieldEsFilter ExceptionTypeFieldEsFilter { get; }

        public DiagnosisReporter(IRunningLogger runningLogger)
        {
            RunningLogger = runningLogger;
            ExceptionTypeFieldEsFilter = new ExceptionTypeFieldEsFilter()
                .SetExceptionTypeField(log => log.DataType5)
                .SetInnerExceptionTypeField(log => log.DataType6)
                .SetMethodDigestField(log => log.DataType7);
        }

        /// <summary>
        /// tags go through TagGenerator.FromTags; Category1 and Category2 are not set here, so the
        /// filter fills them with "EMPTY".
        /// </summary>
        public void Report(string type1, string type2, string message, IList<string> tags = null)
        {
            var logData = new LogData()
            {
                DataType1 = type1,
                DataType2 = type2,
                Message = message,
                Tags = TagGenerator.FromTags(tags)
            };
            Report(logData);
        }

        /// <summary>
        /// async void with Task.Yield: control returns to the caller at the first await, and the
        /// record is built and sent afterwards; callers have no Task to await.
        /// </summary>
        public async void Report(string type1, string type2, long value, string message)
        {
            //异步抛出，防止sleep问题
            await Task.Yield();

            var logData = new LogData()
            {
                DataType1 = type1,
                DataType2 = type2,
                NumberValue = value,
                Message = message
            };
            Report(logData);
        }

        public void Report(LogData data)
        {
            //按照过滤顺序进行过滤，并通知日志收集服务
            var reporter = new CombineEsReporter(RunningLogger)
                .AddFilter(ExceptionTypeFieldEsFilter)
                .AddFilter(info =>
                {
                    // Overwrites any Category the caller set, so every record sent here is marked
                    // Diagnosis; blank fields then get "EMPTY", e.g. a null Category2 becomes
                    // "EMPTY".
                    info.Category = LogDataCategory.Diagnosis.ToString();

                    if (string.IsNullOrWhiteSpace(info.Category1))
                        info.Category1 = "EMPTY";
                    if (string.IsNullOrWhiteSpace(info.Category2))
                        info.Category2 = "EMPTY";
                    if (string.IsNullOrWhiteSpace(info.DataType1))
                        info.DataType1 = "EMPTY";
                    if (string.IsNullOrWhiteSpace(info.DataType2))
                        info.DataType2 = "EMPTY";

                    // Taken when the filter runs, not when the caller built the LogData, so for
                    // the yielding overload it records the later moment.
                    info.LocalTimestamp = DateTime.UtcNow.ToTimeSpan();
                });
            reporter.Report(data);
        }
    }
}
