/*
 * Lets typed exception handlers be chained: each Handle<T> passes along the original exception
 * with a handled flag, and only the first handler whose type matches runs. For example,
 * ex.Handle<IOException>(a).Handle<TimeoutException>(b).Handle(c) calls c only when neither type
 * appears in the exception or its inner chain.
 */
using System;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.IxvaVex.Utils;

public static class ExceptionExtensions
{
    public static Tuple<Exception, bool> Handle<TException>(this Exception exception, [NotNull] Action<TException> handleAction) where TException : Exception
    {
        if (exception is TException typeEx)
        {
            handleAction.Invoke(typeEx);
            return new Tuple<Exception, bool>(exception, true);
        }

        // Walks only the InnerException chain, and the first match, the one closest to the outer
        // exception, wins.
        for (Exception? e = exception.InnerException; e != null; e = e.InnerException)
        {
            if (e is TException ex)
            {
                handleAction.Invoke(ex);
                return new Tuple<Exception, bool>(exception, true);
            }
        }

        return new Tuple<Exception, bool>(exception, false);
    }

    public static Tuple<Exception, bool> Handle<TException>(this Tuple<Exception, bool> exceptionTuple, [NotNull] Action<TException> handleAction) where TException : Exception
    {
        if (exceptionTuple.Item2)
        {
            return exceptionTuple;
        }

        return exceptionTuple.Item1.Handle(handleAction);
    }

    public static void Handle(this Tuple<Exception, bool> exceptionTuple, [NotNull] Action<Exception> handleAction)
    {
        if (exceptionTuple.Item2)
        {
            return;
        }

        handleAction.Invoke(exceptionTuple.Item1);
    }
}
