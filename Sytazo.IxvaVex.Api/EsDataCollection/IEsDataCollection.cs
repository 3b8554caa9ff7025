using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// The telemetry reporters of the program.
    /// </summary>
    public interface IEsDataCollection
    {
        bool IsReady { get; }

        IUnhandledExceptionReporter UnhandledReporter { get; }

        IBusinessElasticSearchReporterBuilder ReporterBuilder { get; }

        IEsDiagnosisReporter Diagnosis { get; }

        IBusinessElasticSearchReporter Business { get; }

        IBusinessElasticSearchReporter BusinessError { get; }

        IEsPerformanceReporter Performance { get; }

        IUIFreezingEsDataReporter UIFreezing { get; }

        Task ReportStorageExceptionAsync(string businessType, ErrorLevel level, Exception ex, string message,
            List<string> tags = null!, Dictionary<string, string> info = null!);

        Task ReportStorageExceptionAsync(string exceptionKey, string type1, ErrorLevel level, StackTrace stackTrace, string message,
            IList<string> tags = null!, IDictionary<string, string> info = null!);

        Task ReportCoursewareDbExceptionAsync(string businessType, ErrorLevel level, Exception ex, string message, string detailType = "");

        Task ReportUserInterfaceExceptionAsync(string exceptionKey, ErrorLevel level, Exception ex, string message, List<string> tags = null!);

        Task ReportUserInterfaceExceptionAsync(string exceptionKey, ErrorLevel level, StackTrace stackTrace, string message, List<string> tags = null!);

        Task ReportBusinessExceptionAsync(string type2, ErrorLevel level, Exception ex, string message, List<string> tags = null!);

        Task ReportBusinessExceptionAsync(string type2, ErrorLevel level, StackTrace stackTrace, string message, List<string> tags = null!);
    }
}
