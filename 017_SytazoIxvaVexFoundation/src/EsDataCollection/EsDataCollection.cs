/*
 * A set of reporters is exposed, all sharing one IRunningLogger, either passed to the constructor
 * or built by SiaRunningLoggerBuilder. The constructor creates the unhandled-exception,
 * UI-freezing, diagnosis, performance and business reporters, a builder for further business
 * reporters, and one more reporter used by the Report...Async methods. Those methods map their
 * arguments onto LogData fields, pass the record to that reporter and return CompletedTask.Value
 * at once. Awaiting them therefore does not wait for delivery.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Generators;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Api.EsDataCollection;
using Sytazo.Threading;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    public class EsDataCollection : IEsDataCollection
    {
        private readonly IRunningLogger _logger;
        /// <summary>
        /// Target of every Report...Async method below; it is built by the same builder as
        /// Business, only with different arguments.
        /// </summary>
        private readonly IBusinessElasticSearchReporter _legacyReporter;
        private EsLogDataCreator LogDataCreator { get; }
        /// <summary>
        /// A constant true; nothing in this class ever changes it.
        /// </summary>
        public bool IsReady => true;
        public IUnhandledExceptionReporter UnhandledReporter { get; }
        public IBusinessElasticSearchReporterBuilder ReporterBuilder { get; }

        public IEsDiagnosisReporter Diagnosis { get; }
        public IBusinessElasticSearchReporter Business { get; }
        public IEsPerformanceReporter Performance { get; }
        public IUIFreezingEsDataReporter UIFreezing { get; }
        /// <summary>
        /// The parameterless form gets its logger from SiaRunningLoggerBuilder.Build(), and the
        /// other constructor still checks that result for null.
        /// </summary>
        public EsDataCollection() : this(SiaRunningLoggerBuilder.Build())
        {
        }

        public EsDataCollection(IRunningLogger logger)
        {
            // A null logger fails here with ArgumentNullException before any reporter exists,
            // since every reporter below shares this one instance.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            LogDataCreator = new EsLogDataCreator();
            ReporterBuilder = new BusinessElasticSearchReporterBuilder(_logger);
            // Only the unhandled-exception reporter also receives the EsLogDataCreator.
            UnhandledReporter = new UnhandledExceptionEsDataReporter(LogDataCreator, _logger);
            UIFreezing = new UIFreezingEsDataReporter(_logger);
            Diagnosis = new DiagnosisReporter(_logger);
            Performance = new PerformanceReporter(_logger);
            // Business is built from the Business category and User business-type names;
            // BusinessError is assigned the same object, so the two properties report identically.
            Business = ReporterBuilder.Build(LogDataCategory.Business.ToString(), LogDataBusinessType.User.ToString());
            BusinessError = Business;
            // The arguments "Legacy" and an empty string are all that tell this reporter's output
            // apart from Business.
            _legacyReporter = ReporterBuilder.Build("Legacy", "");
        }

        /// <summary>
        /// 业务错误
        /// </summary>
        public IBusinessElasticSearchReporter BusinessError { get; }

        /// <summary>
        /// 发送存储-BusinessError类型-异常上报
        /// </summary>
        /// <param name="businessType">业务类型, 如 [软件更新][云端同步]</param>
        /// <param name="level">异常级别</param>
        /// <param name="ex">捕获的异常</param>
        /// <param name="message">额外自定义的信息</param>
        /// <param name="tags">标记</param>
        /// <param name="info">附加信息</param>
        public Task ReportStorageExceptionAsync(string businessType
            , ErrorLevel level
            , Exception ex
            , string message
            , List<string> tags = null
            , Dictionary<string, string> info = null)
        {
            // businessType fills DataType1 and DataType2 stays unset; tags and info are optional.
            _legacyReporter.Report(new LogData()
            {
                DataType1 = businessType,
                Priority = (long)level,
                Exception = ex,
                Message = message,
                Tags = TagGenerator.FromTags(tags),
                AdditionInfo = info
            });
            // Report returns nothing to wait on, so this Task is complete whether or not the
            // record is delivered.
            return CompletedTask.Value;
        }

        /// <summary>
        /// 发送存储-BusinessError类型-异常上报(调用栈异常)
        /// </summary>
        /// <param name="exceptionKey">异常键值</param>
        /// <param name="type1">一级分类</param>
        /// <param name="level">异常级别</param>
        /// <param name="stackTrace">堆栈</param>
        /// <param name="message">额外自定义的信息</param>
        /// <param name="tags">标记</param>
        /// <param name="info">附加信息</param>
        /// <returns></returns>
        public Task ReportStorageExceptionAsync(string exceptionKey
            , string type1
            , ErrorLevel level
            , StackTrace stackTrace
            , string message
            , IList<string> tags = null
            , IDictionary<string, string> info = null)
        {
            // exceptionKey fills DataType1 and the type1 argument fills DataType2.
            _legacyReporter.Report(new LogData()
            {
                DataType1 = exceptionKey,
                DataType2 = type1,
                Priority = (long)level,
                StackTrace = stackTrace,
                Message = message,
                Tags = TagGenerator.FromTags(tags),
                AdditionInfo = info
            });

            return CompletedTask.Value;
        }

        /// <summary>
        /// 课件DB类型-异常上报
        /// </summary>
        public Task ReportCoursewareDbExceptionAsync(string businessType
            , ErrorLevel level
            , Exception ex
            , string message
            , string detailType = "")
        {
            // detailType defaults to an empty string, which is what DataType2 receives when it is
            // omitted.
            _legacyReporter.Report(new LogData()
            {
                DataType1 = businessType,
                DataType2 = detailType,
                Priority = (long)level,
                Exception = ex,
                Message = message
            });
            return CompletedTask.Value;
        }

        /// <summary>
        /// UI类型-异常上报
        /// </summary>
        /// <param name="exceptionKey">异常键值</param>
        /// <param name="level">异常级别</param>
        /// <param name="ex">捕获的异常</param>
        /// <param name="message">额外自定义的信息</param>
        /// <param name="tags">标记</param>
        public Task ReportUserInterfaceExceptionAsync(string exceptionKey
            , ErrorLevel level
            , Exception ex
            , string message
            , List<string> tags = null)
        {
            // Same fields as the storage overload minus info; since both go to the same reporter,
            // UI and storage reports differ only in the values the caller passes.
            _legacyReporter.Report(new LogData()
            {
                DataType1 = exceptionKey,
                Priority = (long)level,
                Exception = ex,
                Message = message,
                Tags = TagGenerator.FromTags(tags),
            });
            return CompletedTask.Value;
        }

        /// <summary>
        /// UI类型-异常上报(调用栈异常)
        /// </summary>
        /// <param name="exceptionKey">异常键值</param>
        /// <param name="level">异常级别</param>
        /// <param name="stackTrace">堆栈</param>
        /// <param name="message">额外自定义的信息</param>
        /// <param name="tags">标记</param>
        /// <returns></returns>
        public Task ReportUserInterfaceExceptionAsync(string exceptionKey
            , ErrorLevel level
            , StackTrace stackTrace
            , string message
            , List<string> tags = null)
        {
            // StackTrace variant: a captured stack takes the place of an exception object;
            // otherwise identical to the overload above.
            _legacyReporter.Report(new LogData()
            {
                DataType1 = exceptionKey,
                Priority = (long)level,
                StackTrace = stackTrace,
                Message = message,
                Tags = TagGenerator.FromTags(tags),
            });

            return CompletedTask.Value;
        }

        /// <summary>
        /// 业务类型-异常上报
        /// </summary>
        /// <param name="type2">二级分类</param>
        /// <param name="level">异常级别</param>
        /// <param name="ex">捕获的异常</param>
        /// <param name="message">额外自定义的信息</param>
        /// <param name="tags">标记</param>
        public Task ReportBusinessExceptionAsync(string type2
            , ErrorLevel level
            , Exception ex
            , string message
            , List<string> tags = null)
        {
            // The type2 argument is stored in DataType1, and DataType2 stays unset.
            _legacyReporter.Report(new LogData()
            {
                DataType1 = type2,
                Priority = (long)level,
                Exception = ex,
                Message = message,
                Tags = TagGenerator.FromTags(tags)
            });
            return CompletedTask.Value;
        }

        /// <summary>
        /// 业务类型-异常上报(调用栈异常)
        /// </summary>
        /// <param name="type2">二级分类</param>
        /// <param name="level">异常级别</param>
        /// <param name="stackTrace">堆栈</param>
        /// <param name="message">额外自定义的信息</param>
        /// <param name="tags">标记</param>
        public Task ReportBusinessExceptionAsync(string type2
            , ErrorLevel level
            , StackTrace stackTrace
            , string message
            , List<string> tags = null)
        {
            // Same mapping as the Exception overload above, with the StackTrace in place of the
            // exception.
            _legacyReporter.Report(new LogData()
            {
                DataType1 = type2,
                Priority = (long)level,
                StackTrace = stackTrace,
                Message = message,
                Tags = TagGenerator.FromTags(tags)
            });

            // As in the other methods, the returned Task says nothing about whether the report was
            // sent.
            return CompletedTask.Value;
        }
    }
}
