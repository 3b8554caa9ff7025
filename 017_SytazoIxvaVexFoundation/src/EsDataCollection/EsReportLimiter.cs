/*
 * Throttles repeated log reports by signature over a sliding one-minute window. IsLimit skips
 * whitelisted entries, hashes selected fields into a signature, and queues it with a Stopwatch
 * timestamp. It then drops entries older than a minute and counts the matches that remain. A
 * signature that reaches the limit is reported through the diagnosis reporter and logged once,
 * tracked in _limitHistory. IsLimit returns false on every path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.EsDataCollection;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection;

/// <summary>
/// 上线限流
/// </summary>
internal class EsReportLimiter
{
    /// <summary>
    /// Records are appended in call order, so older timestamps sit at the head and RemoveOld can
    /// stop at the first entry still inside the window.
    /// </summary>
    private readonly ConcurrentQueue<HistoryReportRecord> _history;

    /// <summary>
    /// Nothing shown removes entries, so each signature is reported at most once per instance.
    /// </summary>
    private readonly HashSet<int> _limitHistory;

    private long TickOfMinute { get; }

    private const int LimitCountPerMinute = 10;
    /// <inheritdoc />
    public EsReportLimiter()
    {
        _history = new ConcurrentQueue<HistoryReportRecord>();
        _limitHistory = new HashSet<int>();
        // Stopwatch ticks per minute: a Frequency of 10,000,000 gives 600,000,000.
        TickOfMinute = Stopwatch.Frequency * 60;
    }

    /// <summary>
    /// 是否需要被限流
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool IsLimit(LogData data)
    {
        if (IsWhiteList(data))
        {
            return false;
        }
        var signature = GeneratorSignature(data);
        _history.Enqueue(new HistoryReportRecord(Stopwatch.GetTimestamp(), signature));
        RemoveOld();
        
        // 重复数量小于限制的数目，直接返回
        if ( _history.Count(h => h.LogSignature == signature) < LimitCountPerMinute )
        {
            return false;
        }
        
        // Runs on every over-limit call, not only the first one for a signature.
        if (DeviceEnvironmentHelper.IsInnerEnvironment())
        {
            Sytazo.IO.Log.Warn($"[EsReportLimiter] {data.Category}{data.Category1}{data.DataType1}{data.DataType2}{data.DataType3} \r\n{data.StackTrace} \r\n {data.Message} \r\n {data.Description} \r\n {data.AdditionInfo.ToMessageString()}", data.Exception ?? new Exception("Empty Exception"));
            Debugger.Break();
        }

        // Only the first crossing of the limit for a signature produces the diagnosis report and
        // the warning.
        if (!_limitHistory.Contains(signature) )
        {
            _limitHistory.Add(signature);
            ReportLimitHappen(data);
            Sytazo.IO.Log.Warn($"[EsReportLimiter] ES 上线限流 {data.Category} {data.Category1} {data.DataType1} {data.DataType2} {data.DataType3} {data.DataType4} {data.DataType5}\r\n {data.StackTrace}", data.Exception ?? new Exception("Empty Exception"));
        }
        return false;
    }

    private void RemoveOld()
    {
        // Entries exactly one minute old stay, since only timestamps strictly below checkTick are
        // dequeued.
        var checkTick = Stopwatch.GetTimestamp() - TickOfMinute;
        while (true)
        {
            if ( !_history.TryPeek(out var result) )
            {
                break;
            }

            if ( result.TimeTick >= checkTick )
            {
                break;
            }
            
            _history.TryDequeue(out _); 
        }
    }

    private void ReportLimitHappen(LogData data)
    {
        var reporter = SIA.CollectionEs.Diagnosis;
        // The original Category, Category1, DataType1 and DataType2 move into DataType2 through
        // DataType5, while Category2–4 and DataType3–7 are each joined with dots into one field.
        var beReported = new LogData
        {
            Category1 = nameof(EsReportLimiter),
            Category2 = $"{data.Category2}.{data.Category3}.{data.Category4}",
            DataType1 = "Limiter",
            DataType2 = data.Category,
            DataType3 = data.Category1,
            DataType4 = data.DataType1,
            DataType5 = data.DataType2,
            DataType6 = $"{data.DataType3}.{data.DataType4}.{data.DataType5}.{data.DataType6}.{data.DataType7}",
            Exception = data.Exception,
            StackTrace = data.StackTrace,
            Message = data.Message,
            Description = data.Description,
            AdditionInfo = data.AdditionInfo
        };
        reporter.Report(beReported);
    }

    /// <summary>
    /// Category3 onward and DataType6 onward take no part, so entries that differ only there share
    /// a signature.
    /// </summary>
    private static int GeneratorSignature(LogData data) =>
        $"{data.Category}{data.Category1}{data.Category2}{data.DataType1}{data.DataType2}{data.DataType3}{data.DataType4}{data.DataType5}".GetHashCode();

    /// <summary>
    /// Whitelisted entries are neither counted nor queued.
    /// </summary>
    private static bool IsWhiteList(LogData data)
    {
        if (data.Category == LogDataCategory.Elapsed.ToString())
        {
            return true;
        }

        if (data.DataType1 == "LiveLog")
        {
            return true;
        }

        return data.Category == LogDataCategory.Debug.ToString() 
            || data.Category == LogDataCategory.Verbose.ToString()      
            || data.Category == LogDataCategory.Trace.ToString();
    }

    /// <summary>
    /// Auto layout lets the runtime choose the order of the two fields.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private readonly struct HistoryReportRecord
    {
        public long TimeTick { get; }
        public int LogSignature { get; }

        /// <inheritdoc />
        public HistoryReportRecord(long timeTick, int logSignature)
        {
            TimeTick = timeTick;
            LogSignature = logSignature;
        }
    }
}
