/*
 * Throttles reports of repeated unhandled exceptions. Each exception is keyed by its type, message
 * and stack trace. The first exception with a key is reported, and each repeat raises a counter,
 * so the gap needed before the next report grows by one second per occurrence. Every call first
 * drops keys whose last report is more than a minute old.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// 过滤控制 Dispatcher 全局异常发送 ES的逻辑
    /// </summary>
    public class DispatcherUnhandledExceptionReportFilter
    {
        private readonly Dictionary<string, ReportCount> _reportedException;

        /// <summary>
        /// 初始化 <see cref="DispatcherUnhandledExceptionReportFilter"/>
        /// </summary>
        public DispatcherUnhandledExceptionReportFilter()
        {
            _reportedException = new Dictionary<string, ReportCount>(capacity: 0);
        }

        /// <summary>
        /// 当前异常是否应该发送到 ES 中
        /// </summary>
        /// <param name="ex">捕获的异常</param>
        /// <returns>如果应该发送则为 true，不应该发送则为 false</returns>
        public bool CanReport(Exception ex)
        {
            // Runs before the lookup, so an expired key is treated as a first occurrence again and
            // reported at once.
            Clear();

            var sign = BuildSign(ex);
            if (!_reportedException.TryGetValue(sign, out var reportCount))
            {
                // 第一次发送
                _reportedException[sign] = new ReportCount(DateTime.Now, 1);
                return true;
            }

            reportCount.AccumulateCount++;

            // The required gap equals the occurrence count in seconds, and a report does not reset
            // it. Example: reported at 0 s; the repeat at 1 s makes count 2 and is suppressed (1 s
            // is not over 2 s); the repeat at 3 s makes count 3 and is suppressed; the repeat at 5
            // s makes count 4 and is reported (5 s is over 4 s).
            if (DateTime.Now - reportCount.LastReportTime > TimeSpan.FromSeconds(reportCount.AccumulateCount))
            {
                reportCount.LastReportTime = DateTime.Now;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Exceptions with the same type, message and stack trace share one key; a null message or
        /// stack trace adds nothing to it.
        /// </summary>
        private string BuildSign(Exception ex)
        {
            return new StringBuilder()
                .Append(ex.GetType().FullName)
                .Append(ex.Message)
                .Append(ex.StackTrace)
                .ToString();
        }

        private void Clear()
        {
            if (_reportedException.Count == 0) return;

            // Keys are collected first and removed afterwards because a Dictionary cannot be
            // modified while it is being enumerated.
            var expiredKey = new List<string>();
            foreach (var (key, reportCount) in _reportedException)
            {
                // Age is measured from LastReportTime, which changes only on a report, so a key
                // whose repeats keep being suppressed still expires one minute after its last
                // report.
                if (DateTime.Now - reportCount.LastReportTime > TimeSpan.FromMinutes(1))
                {
                    expiredKey.Add(key);
                }
            }

            foreach (var key in expiredKey)
            {
                _reportedException.Remove(key);
            }
        }

        private class ReportCount
        {
            public DateTime LastReportTime { get; set; }

            public long AccumulateCount { get; set; }

            public ReportCount(DateTime lastReportTime, long accumulateCount)
            {
                LastReportTime = lastReportTime;
                AccumulateCount = accumulateCount;
            }
        }
    }
}
