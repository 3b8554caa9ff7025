/*
 * Measures how long the UI thread takes to get back to queued work during an ongoing operation,
 * and reports the results once. Each CollectUIDelay call either starts a timestamp and posts a
 * dispatcher callback that records the time until the callback runs, or, if a timestamp is already
 * pending, records the time since it and starts a new one. End closes any pending interval,
 * computes a figure based on the average interval plus the largest interval, and sends them to the
 * reporter with the tag, action and detail generator. As a DispatcherObject it may only be used on
 * the thread that created it, and no call is accepted after End.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using Sytazo.Paint.Performance;

#nullable enable

namespace Sytazo.Paint.Features.Performance
{
    internal class ContinuousProgressPerformanceCollector : DispatcherObject, IContinuousProgressPerformanceCollector
    {
        private readonly IPerformanceReporter _reporter;
        private readonly string _tag;
        private readonly string? _action;
        private readonly Func<string>? _detailGenerator;
        /// <summary>
        /// Intervals in Stopwatch timestamp units, one for each completed measurement.
        /// </summary>
        private readonly List<long> _frameElapses = new List<long>();
        /// <summary>
        /// Start of the interval that is still open; null when none is pending.
        /// </summary>
        private long? _currentTimestamp;
        private bool _isEnded;

        public ContinuousProgressPerformanceCollector(IPerformanceReporter reporter, string tag, string? action = null, Func<string>? detailGenerator = null)
        {
            _reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
            _tag = tag ?? throw new ArgumentNullException(nameof(tag));
            _action = action;
            _detailGenerator = detailGenerator;
        }

        public void CollectUIDelay(DispatcherPriority priority = DispatcherPriority.Background)
        {
            if (_isEnded)
            {
                throw new InvalidOperationException("性能计数已经结束，请使用新的性能计数器重新统计性能。");
            }

            // Throws if the call comes from a thread other than the one that created the
            // collector.
            VerifyAccess();

            if (_currentTimestamp is null)
            {
                // 第一次获取，只获取下一帧的时间，当前帧不记录
                var startTimestamp = Stopwatch.GetTimestamp();
                _currentTimestamp = startTimestamp;
                Dispatcher.InvokeAsync(() =>
                {
                    // The callback records only if no later call has replaced the timestamp. If
                    // one has, that call has already recorded the interval and this callback does
                    // nothing.
                    if (startTimestamp == _currentTimestamp)
                    {
                        // 下一帧
                        var nextFrameElapse = Stopwatch.GetTimestamp() - startTimestamp;
                        _frameElapses.Add(nextFrameElapse);
                        _currentTimestamp = null;
                    }
                }, priority);
            }
            else
            {
                var elapse = Stopwatch.GetTimestamp() - _currentTimestamp.Value;
                _frameElapses.Add(elapse);
                _currentTimestamp = Stopwatch.GetTimestamp();
            }
        }

        public void End()
        {
            if (_isEnded)
            {
                throw new InvalidOperationException("性能计数已经结束，不能重复结束。");
            }

            VerifyAccess();
            _isEnded = true;

            if (_currentTimestamp is not null)
            {
                var elapse = Stopwatch.GetTimestamp() - _currentTimestamp.Value;
                _frameElapses.Add(elapse);
                _currentTimestamp = null;
            }

            const long oneSecond = TimeSpan.TicksPerSecond;
            // Needs at least one recorded interval, because Average and Max throw on an empty
            // list. TimeSpan.TicksPerSecond is divided by the mean interval; for example,
            // intervals of 100000 and 300000 average 200000, giving 10000000 / 200000 = 50.
            var averageDelay = (long) (oneSecond / _frameElapses.Average());
            // The largest single interval, reported in raw Stopwatch timestamp units.
            var maxDelay = _frameElapses.Max();

            _reporter.Report(new MetricsPerformanceData(_tag, _action, _detailGenerator, new Dictionary<string, long>()
            {
                ["average-delay"] = averageDelay,
                ["max-delay"] = maxDelay
            }));
        }
    }
}
