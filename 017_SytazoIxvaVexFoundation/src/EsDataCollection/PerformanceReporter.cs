/*
 * Tags performance log records with a category and forwards them to an ES reporter through an
 * asynchronous queue. Public Report calls set Category1 and enqueue a list. A background loop,
 * started in the constructor, dequeues each list and awaits its report before taking the next. The
 * filter added to the reporter sets Category and a UTC LocalTimestamp on the records.
 */
using Sytazo.IxvaVex.Api.EsDataCollection;
using Sytazo.IxvaVex.Utils;
using Sytazo.Threading;
using System.Collections.Generic;
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.Linq;
using System;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection {
    internal class PerformanceReporter : IEsPerformanceReporter {
        public IRunningLogger RunningLogger { get; }

        public PerformanceReporter(IRunningLogger runningLogger) {
            RunningLogger = runningLogger;

            _reporter = new CombineEsReporter(RunningLogger).AddFilter(info => {
                info.Category = LogDataCategory.PerformanceRecord.ToString();
                info.LocalTimestamp = DateTime.UtcNow.ToTimeSpan();
            });
            _reportQueue = new AsyncQueue<IList<LogData>>();
            // The queue is assigned before this line, so the loop never reads a null queue.
            Task.Run(ReportByQueue);
        }

        public async void Report(PerformanceRecordCategory performanceCategory, LogData data) {
            // Yielding hands control back to the caller before the record is tagged and queued.
            await Task.Yield();
            data.Category1 = performanceCategory.ToString();
            Report(data);
        }


        public async void Report(PerformanceRecordCategory performanceCategory, IList<LogData> data) {
            await Task.Yield();
            // Sets Category1 on the caller's own records, not on copies.
            data.ForEach(d => d.Category1 = performanceCategory.ToString());
            Report(data);
        }

        private void Report(LogData data) {
            // A single record is wrapped in a one-element list so that the queue carries one item
            // type.
            _reportQueue.Enqueue(new List<LogData>(1) { data });
        }
        private void Report(IList<LogData> data) {
            _reportQueue.Enqueue(data);
        }
        private async void ReportByQueue() {
            while (true) {
                var data = await _reportQueue.DequeueAsync();
                await _reporter.ReportAsync(data);
            }
        }


        private readonly AsyncQueue<IList<LogData>> _reportQueue;
        private readonly CombineEsReporter _reporter;
    }
}
