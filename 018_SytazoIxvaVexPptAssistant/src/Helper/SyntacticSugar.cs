using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Sytazo.Diagnostics.Trace;

namespace Sytazo.IxvaVex.PptAssistant.Helper;

/// <summary>
/// Runs a piece of work and logs, instead of throwing, whatever it throws.
/// </summary>
internal static class SyntacticSugar
{
    public static void IgnoreException(this ILogTracer log, Action action, Action<Exception>? onException = null,
        [CallerMemberName] string memberName = "")
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            log?.Error(ex, $"[{memberName}] {ex.Message}");
            onException?.Invoke(ex);
        }
    }

    public static async Task IgnoreExceptionAsync(this ILogTracer log, Func<Task> action,
        [CallerMemberName] string memberName = "")
    {
        try
        {
            await action();
        }
        catch (Exception ex)
        {
            log?.Error(ex, $"[{memberName}] {ex.Message}");
        }
    }

    /// <summary>
    /// Returns <paramref name="fallback"/> when the call fails: a dead COM object throws
    /// <see cref="COMException"/> or <see cref="InvalidComObjectException"/>.
    /// </summary>
    public static T IgnoreComException<T>(this ILogTracer log, Func<T> func, T fallback,
        [CallerMemberName] string memberName = "")
    {
        try
        {
            return func();
        }
        catch (Exception ex)
        {
            log?.Error($"[{memberName}] {ex.GetType().Name}: {ex.Message}");
            return fallback;
        }
    }
}
