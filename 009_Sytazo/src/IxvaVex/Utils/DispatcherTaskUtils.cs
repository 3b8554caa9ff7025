using Sytazo.Diagnostics.Annotations;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Sytazo.IxvaVex.Utils;

/// <summary>
/// Dispatcher/Task 通用帮助类。
/// </summary>
public static class DispatcherTaskUtils
{
    /// <summary>
    /// 在异步操作挂起期间，把 Dispatcher 的执行过程将利用 <see cref="Dispatcher.PushFrame"/> 阻塞在这个 Task 上。
    /// </summary>
    /// <param name="task">异步操作。</param>
    /// <typeparam name="TResult">异步操作的返回值类型。</typeparam>
    /// <returns>异步操作的结果。</returns>
    [Obsolete("仅用于遗留代码（Legacy Code）。一般如果某个调用中存在 async/await，则整个调用链应该全部转换成 async/await；如果其中一个调用方无法完成这样的转换，那么此时才允许使用此方法转成同步调用。")]
    public static TResult AwaitByPushFrame<TResult>([NotNull] Task<TResult> task)
    {
        if (task == null)
        {
            throw new ArgumentNullException(nameof(task));
        }

        // PushFrame runs a nested message loop, so the UI keeps pumping messages and other
        // handlers may run re-entrantly while the call waits.
        var frame = new DispatcherFrame();
        // The continuation runs when the task completes, faults or is cancelled, so the frame
        // always exits. If the task is already finished, Continue is false before the push and the
        // loop returns at once.
        task.ContinueWith(t => { frame.Continue = false; });
        Dispatcher.PushFrame(frame);

        // The task has finished by this point, so Result does not block. A faulted task throws
        // AggregateException here.
        return task.Result;
    }

    /// <summary>
    /// 在异步操作挂起期间，把 Dispatcher 的执行过程将利用 <see cref="Dispatcher.PushFrame"/> 阻塞在这个 Task 上。
    /// </summary>
    /// <param name="task">异步操作。</param>
    [Obsolete("仅用于遗留代码（Legacy Code）。一般如果某个调用中存在 async/await，则整个调用链应该全部转换成 async/await；如果其中一个调用方无法完成这样的转换，那么此时才允许使用此方法转成同步调用。")]
    public static void AwaitByPushFrame([NotNull] Task task)
    {
        if (task == null)
        {
            throw new ArgumentNullException(nameof(task));
        }

        var frame = new DispatcherFrame();
        task.ContinueWith(t => { frame.Continue = false; });
        // A fault in the task is not rethrown here; the caller must inspect the task itself.
        Dispatcher.PushFrame(frame);
    }
}
