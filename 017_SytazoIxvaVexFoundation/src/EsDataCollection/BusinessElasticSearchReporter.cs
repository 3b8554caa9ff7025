/*
 * Business reports in several argument shapes become one LogData, which goes through a fixed
 * filter chain to the running logger. Each overload only copies its arguments into LogData fields,
 * with the ErrorLevel cast to its numeric value for Priority, and passes the object to
 * Report(LogData). That method builds a new CombineEsReporter on every call and adds three filters
 * in order: the exception-field filter, the category filter built from the constructor's two
 * strings, and a step that fills defaults. It then starts the report without waiting for it.
 */
using Sytazo.IxvaVex.Api.EsDataCollection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// 业务类型的数据上报
    /// </summary>
    internal class BusinessElasticSearchReporter : IBusinessElasticSearchReporter
    {
        public IRunningLogger RunningLogger { get; }
        /// <summary>
        /// Built once and reused by every report; its setters aim the exception-type,
        /// inner-exception-type and method-digest settings at DataType5, DataType6 and DataType7.
        /// </summary>
        private ExceptionTypeFieldEsFilter ExceptionTypeFieldEsFilter { get; }
        /// <summary>
        /// Holds the two category strings passed to the constructor; it runs second, after the
        /// exception-field filter and before the default-filling step.
        /// </summary>
        private BusinessElasticSearchEsDataFilter SelfFilter { get; }

        public BusinessElasticSearchReporter(IRunningLogger runningLogger, string category1, string category2)
        {
            RunningLogger = runningLogger;
            ExceptionTypeFieldEsFilter = new ExceptionTypeFieldEsFilter()
                .SetExceptionTypeField(log => log.DataType5)
                .SetInnerExceptionTypeField(log => log.DataType6)
                .SetMethodDigestField(log => log.DataType7);
            SelfFilter = new BusinessElasticSearchEsDataFilter(category1, category2);
        }

        public void Report(string type1, string type2, string type3, ErrorLevel errorLevel, string message,
            Exception ex, IDictionary<string, string> info = null)
        {
            var logData = new LogData()
            {
                DataType1 = type1,
                DataType2 = type2,
                DataType3 = type3,
                Priority = (long)errorLevel,
                Message = message,
                Exception = ex,
                AdditionInfo = info,
            };
            Report(logData);
        }

        /// <summary>
        /// Same mapping as the Exception overload, except that a captured StackTrace takes the
        /// place of an exception object.
        /// </summary>
        public void Report(string type1, string type2, string type3, ErrorLevel errorLevel, string message, StackTrace stackTrace,
            IDictionary<string, string> info = null)
        {
            var logData = new LogData()
            {
                DataType1 = type1,
                DataType2 = type2,
                DataType3 = type3,
                Priority = (long)errorLevel,
                Message = message,
                StackTrace = stackTrace,
                AdditionInfo = info,
            };
            Report(logData);
        }

        public void Report(string type1, string type2, string type3, ErrorLevel errorLevel, string message,
            IDictionary<string, string> info = null)
        {
            var logData = new LogData()
            {
                DataType1 = type1,
                DataType2 = type2,
                DataType3 = type3,
                Priority = (long)errorLevel,
                Message = message,
                AdditionInfo = info,
            };
            Report(logData);
        }

        /// <summary>
        /// Short form: DataType2, DataType3 and AdditionInfo stay unset, and errorLevel defaults to
        /// Error.
        /// </summary>
        public void Report(string type1, Exception ex, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            var logData = new LogData()
            {
                DataType1 = type1,
                Exception = ex,
                Priority = (long)errorLevel,
                Message = message
            };
            Report(logData);
        }

        public void Report(string type1, string type2, Exception ex, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            var logData = new LogData()
            {
                DataType1 = type1,
                DataType2 = type2,
                Exception = ex,
                Priority = (long)errorLevel,
                Message = message
            };
            Report(logData);
        }

        public void Report(string type1, string type2, string message, ErrorLevel errorLevel = ErrorLevel.Error)
        {
            var logData = new LogData()
            {
                DataType1 = type1,
                DataType2 = type2,
                Priority = (long)errorLevel,
                Message = message
            };
            Report(logData);
        }

        public void Report(LogData data)
        {
            //按照过滤顺序进行过滤，并通知日志收集服务
            var reporter = new CombineEsReporter(RunningLogger)
                .AddFilter(ExceptionTypeFieldEsFilter)
                .AddFilter(SelfFilter)
                .AddFilter(log =>
                {
                    // Runs last, so it sees whatever the earlier filters set; a null, empty or
                    // whitespace DataType1 or DataType2, e.g. "  ", becomes "Undefined", while
                    // DataType3 is left as it is.
                    if (string.IsNullOrWhiteSpace(log.DataType1))
                    {
                        log.DataType1 = "Undefined";
                    }
                    if (string.IsNullOrWhiteSpace(log.DataType2))
                    {
                        log.DataType2 = "Undefined";
                    }
                });
            // CombineEsReporter.Report is async void, so this returns before the logger finishes,
            // and failures are caught and logged inside ReportAsync rather than reaching the
            // caller.
            reporter.Report(data);
        }
    }
}
