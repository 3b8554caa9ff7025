/*
 * A LogData, or each item of a list, runs through an ordered chain of filters, and the result goes
 * to an IRunningLogger. AddFilter appends a filter and returns the same instance for chaining.
 * Filters run in the order they were added, and each one gets the previous one's output. The async
 * methods catch any exception from filtering or logging and write it to Log.Error instead of
 * rethrowing; the Report methods start those async methods without waiting for them.
 */
using System;
using System.Threading.Tasks;
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IO;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    public class CombineEsReporter
    {
        LinkedList<ILogDataFilter> Filters { get; }
        IRunningLogger Logger { get; }
        public CombineEsReporter(IRunningLogger logger)
        {
            Logger = logger;
            Filters = new LinkedList<ILogDataFilter>();
        }

        public async Task ReportAsync(LogData simpleLogData)
        {
            try
            {
                var data = Filter(simpleLogData);
                await Logger.LogAsync(data).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error(nameof(CombineEsReporter), e);
            }
        }

        public async Task ReportAsync(IList<LogData> data)
        {
            try
            {
                // Every item is filtered before anything is sent, and the whole list goes to the
                // logger in one LogListAsync call; a null list throws inside the try and is only
                // logged.
                var filtedData = data.Select(Filter).ToList();
                await Logger.LogListAsync(filtedData).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error(nameof(CombineEsReporter), e);
            }
        }

        /// <summary>
        /// Sends a new, empty LogData, so the record is built entirely by the filters.
        /// </summary>
        public Task ReportAsync()
        {
            return ReportAsync(new LogData());
        }

        /// <summary>
        /// async void: the caller gets no Task to await, so it cannot tell when logging has
        /// finished.
        /// </summary>
        public async void Report(LogData simpleLogData)
        {
            await ReportAsync(simpleLogData).ConfigureAwait(false);
        }

        public async void Report()
        {
            await ReportAsync(new LogData()).ConfigureAwait(false);
        }

        public CombineEsReporter AddFilter(ILogDataFilter filter)
        {
            Filters.AddLast(filter);
            return this;
        }

        /// <summary>
        /// Whatever the Func returns becomes the input of the next filter, because Filter reassigns
        /// logData after each step.
        /// </summary>
        public CombineEsReporter AddFilter(Func<LogData, LogData> filter)
        {
            Filters.AddLast(new FuncLambdaEsFilter(filter));
            return this;
        }

        public CombineEsReporter AddFilter(Action<LogData> filter)
        {
            Filters.AddLast(new ActionLambdaEsFilter(filter));
            return this;
        }

        private LogData Filter(LogData logData)
        {
            if (Filters.Count == 0)
            {
                return logData;
            }

            var filterNode = Filters.First;
            while (filterNode != null)
            {
                // Reassigning here lets a filter return a different object than it received; with
                // no filters the input is returned unchanged.
                logData = filterNode.Value.Filter(logData);
                filterNode = filterNode.Next;
            }
            return logData;
        }
    }
}
