/*
 * Fills configurable string fields of a LogData with exception type names and stack digests, but
 * only where those fields are still empty. The fluent Set methods store expressions that name the
 * target properties. Filter takes the outer stack trace from LogData.StackTrace or else from the
 * exception, and the inner one from the inner exception. It builds digest info for each and passes
 * every target, with a lazy value getter, to AddValue. The same LogData instance is modified and
 * returned.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.DotNet.DataCollection.Utils;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection;

internal class ExceptionTypeFieldEsFilter : ILogDataFilter
{
    private Expression<Func<LogData, string>>? ExceptionTypeFieldSetter { get; set; }

    private Expression<Func<LogData, string>>? InnerExceptionTypeFieldSetter { get; set; }

    private Expression<Func<LogData, string>>? MethodDigestFieldSetter { get; set; }

    private Expression<Func<LogData, string>>? StackDigestFieldSetter { get; set; }

    private Expression<Func<LogData, string>>? InnerMethodDigestFieldSetter { get; set; }

    private Expression<Func<LogData, string>>? InnerDigestFieldSetter { get; set; }

    public ExceptionTypeFieldEsFilter() {}

    /// <summary>
    /// Each setter returns this so calls can be chained, and a target left unset is skipped by
    /// Filter.
    /// </summary>
    public ExceptionTypeFieldEsFilter SetExceptionTypeField(Expression<Func<LogData, string>> setter)
    {
        ExceptionTypeFieldSetter = setter;
        return this;
    }

    public ExceptionTypeFieldEsFilter SetInnerExceptionTypeField(Expression<Func<LogData, string>> setter)
    {
        InnerExceptionTypeFieldSetter = setter;
        return this;
    }

    public ExceptionTypeFieldEsFilter SetMethodDigestField(Expression<Func<LogData, string>> setter)
    {
        MethodDigestFieldSetter = setter;
        return this;
    }

    public ExceptionTypeFieldEsFilter SetStackDigestField(Expression<Func<LogData, string>> setter)
    {
        StackDigestFieldSetter = setter;
        return this;
    }

    public ExceptionTypeFieldEsFilter SetInnerMethodDigestField(Expression<Func<LogData, string>> setter)
    {
        InnerMethodDigestFieldSetter = setter;
        return this;
    }

    public ExceptionTypeFieldEsFilter SetInnerDigestField(Expression<Func<LogData, string>> setter)
    {
        InnerDigestFieldSetter = setter;
        return this;
    }

    public LogData Filter(LogData logData)
    {
        var stackTrace = GetStackTrace(logData);
        var innerStackTrace = GetInnerStackTrace(logData);
        // Digest info is built whenever a trace exists, even if no digest target is configured.
        var stackInfo = stackTrace != null ? StackTraceHelper.CreateStackTraceInfo(stackTrace): null;
        var innerStackInfo = innerStackTrace != null ? StackTraceHelper.CreateStackTraceInfo(innerStackTrace): null;
        // GetType().Name gives the short type name: an InvalidOperationException wrapping an
        // ArgumentNullException yields InvalidOperationException here and ArgumentNullException
        // for the inner field.
        AddValue(logData, ExceptionTypeFieldSetter, () => logData.Exception?.GetType().Name);
        AddValue(logData, InnerExceptionTypeFieldSetter, () => logData.Exception?.InnerException?.GetType().Name);
        AddValue(logData, MethodDigestFieldSetter, () => stackInfo?.MethodDigest);
        AddValue(logData, StackDigestFieldSetter, () => stackInfo?.StackDigest);
        AddValue(logData, InnerMethodDigestFieldSetter, () => innerStackInfo?.MethodDigest);
        AddValue(logData, InnerDigestFieldSetter, () => innerStackInfo?.StackDigest);
        return logData;
    }

    private void AddValue(LogData logData, Expression<Func<LogData, string>>? expression, Func<string?> getter)
    {
        if (expression == null)
        {
            return;
        }

        // Existing non-blank values win. The getter runs only when the target reads as null, empty
        // or whitespace, and a null or blank result leaves the field untouched.
        var typeValue = logData.GetPropertyValue(expression, string.Empty);
        if (string.IsNullOrWhiteSpace(typeValue))
        {
            typeValue = getter();
            if (typeValue != null && !string.IsNullOrWhiteSpace(typeValue))
            {
                logData.SetPropertyValue(expression, typeValue!);
            }
        }
    }

    private StackTrace? GetStackTrace(LogData logData)
    {
        // An explicit StackTrace takes precedence over the exception's own frames, so the outer
        // digests describe it when both are present.
        if (logData.StackTrace != null)
        {
            return logData.StackTrace;
        }

        if (logData.Exception != null)
        {
            return new StackTrace(logData.Exception);
        }

        return null;
    }

    private StackTrace? GetInnerStackTrace(LogData logData)
    {
        if (logData.Exception?.InnerException != null)
        {
            return new StackTrace(logData.Exception.InnerException);
        }

        return null;
    }
}
