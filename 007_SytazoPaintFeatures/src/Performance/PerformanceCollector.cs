/*
 * Creates performance collectors bound to one reporter. Start hands back a collector for repeated
 * measurements, and CollectUIDelay times a single trip through the current thread's dispatcher
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using Sytazo.Paint.Performance;

#nullable enable

namespace Sytazo.Paint.Features.Performance
{
    public class PerformanceCollector : IPerformanceCollector
    {
        private readonly IPerformanceReporter _reporter;

        public PerformanceCollector(IPerformanceReporter reporter)
        {
            _reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
        }

        public IContinuousProgressPerformanceCollector Start(string tag, string? action = null, Func<string>? detailGenerator = null)
        {
            // The returned collector is a DispatcherObject tied to the thread that calls Start, so
            // its later calls must come from that thread.
            return new ContinuousProgressPerformanceCollector(_reporter, tag ?? throw new ArgumentNullException(nameof(tag)), action, detailGenerator);
        }

        public void CollectUIDelay(string tag, string? action = null, Func<string>? detailGenerator = null, DispatcherPriority priority = DispatcherPriority.Background)
        {
            // The stopwatch runs from posting until the callback executes at the given priority,
            // and Dispatcher.CurrentDispatcher queues the callback on the calling thread's
            // dispatcher.
            var sw = Stopwatch.StartNew();
            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                // Elapsed ticks are read before Stop, so the reported "delay" ends when the
                // callback starts.
                var elapsedTicks = sw.ElapsedTicks;
                sw.Stop();
                _reporter.Report(new MetricsPerformanceData(tag, action, detailGenerator, new Dictionary<string, long>()
                {
                    ["delay"] = elapsedTicks
                }));
            } ,priority);
        }
    }
}
