using System.Collections.Generic;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// Queues performance records for reporting.
    /// </summary>
    public interface IEsPerformanceReporter
    {
        void Report(PerformanceRecordCategory performanceCategory, LogData data);

        void Report(PerformanceRecordCategory performanceCategory, IList<LogData> data);
    }
}
