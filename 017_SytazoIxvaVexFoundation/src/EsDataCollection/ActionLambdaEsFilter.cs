/*
 * Wraps a delegate as a log data filter. Filter runs the action on the incoming LogData, which the
 * action may change in place, and returns that same instance; a null action passes the data
 * through unchanged.
 */
using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Model;
using System;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    class ActionLambdaEsFilter : ILogDataFilter
    {
        System.Action<LogData> ActionFilter { get; }

        public ActionLambdaEsFilter(System.Action<LogData> actionFilter)
        {
            ActionFilter = actionFilter;
        }

        /// <inheritdoc />
        public LogData Filter(LogData logData)
        {
            if (ActionFilter == null) return logData;
            ActionFilter(logData);
            return logData;
        }
    }
}
