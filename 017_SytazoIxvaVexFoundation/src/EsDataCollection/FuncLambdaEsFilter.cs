/*
 * Wraps an optional delegate as a log filter: Filter returns the delegate's result, or the input
 * unchanged when no delegate was given.
 */
using System;
using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection;

internal class FuncLambdaEsFilter : ILogDataFilter
{
    Func<LogData, LogData>? FuncFilter { get; set; }

    public FuncLambdaEsFilter(Func<LogData, LogData>? funcFilter)
    {
        FuncFilter = funcFilter;
    }

    public LogData Filter(LogData logData)
    {
        if (FuncFilter == null)
        {
            return logData;
        }

        return FuncFilter(logData);
    }
}
