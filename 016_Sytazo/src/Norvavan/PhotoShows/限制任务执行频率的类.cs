/*
 * Abstract throttle for a reference-type argument. 执行 folds each argument into one pending value
 * through the subclass's 合并. It runs 真正执行 at once if the call is key or more than the minimum
 * interval has passed since the last run. Otherwise the value stays pending, and if the
 * constructor enabled auto-run, a one-shot timer runs it later from a pool thread. Every run
 * clears the pending value.
 */
using System;
using System.Diagnostics;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 限制任务执行频率的类。
    /// </summary>
    /// <remarks>
    /// 目前仅供单线程中使用。
    /// </remarks>
    public abstract class 限制任务执行频率的类<T>
        where T : class
    {
        private readonly TimeSpan _最小执行时间间隔;
        private readonly Timer? _计时器;
        /// <summary>
        /// Starts at zero, so the first call sees a very long elapsed time and runs at once.
        /// </summary>
        private long _最近一次执行时的时间戳;
        private T? _最近一次试图执行但尚未真的执行时所用的参数;
        /// <summary>
        /// The timer ticks on a pool thread, so the pending value and the timestamp are read and
        /// written under this lock.
        /// </summary>
        private readonly object _锁 = new();

        /// <summary>
        /// 构造一个新的 <see cref="限制任务执行频率的类{T}"/> 类的实例。
        /// </summary>
        ///  <exception cref="ArgumentException">不接受小于等于 0 的时间间隔。</exception>
        protected 限制任务执行频率的类(TimeSpan 最小发送时间间隔, bool 不足最小时间时是否自动执行 = true)
        {
            if (最小发送时间间隔 <= default(TimeSpan)) { throw new ArgumentException($"必须设定一个大于 0 的时间间隔，然而当前设定为了 {最小发送时间间隔}。", nameof(最小发送时间间隔)); }
            _最小执行时间间隔 = 最小发送时间间隔;

            if (不足最小时间时是否自动执行)
            {
                // AutoReset false gives one tick per Start, after one full interval.
                _计时器 = new Timer(最小发送时间间隔.TotalMilliseconds) { AutoReset = false };
                _计时器.Elapsed += 计时器_响铃;
            }
        }

        /// <summary>
        /// 尝试以指定参数真正地执行一次。
        /// </summary>
        /// <param name="参数">要指定的参数。</param>
        /// <param name="是否是关键消息">指示当前这一条的发送是否必须执行。</param>
        public void 执行(T 参数, bool 是否是关键消息 = false)
        {
            lock (_锁)
            {
                var 当前的时间戳 = Stopwatch.GetTimestamp();
                var 距离上次发送的实际时间间隔 = Stopwatch.GetElapsedTime(_最近一次执行时的时间戳, 当前的时间戳);

                // With A already pending, a call with B produces 合并(A, B); with nothing pending, B
                // is used as it is.
                var 合并后的参数 = _最近一次试图执行但尚未真的执行时所用的参数 is { } 上次合并后的参数
                    ? 合并(上次合并后的参数, 参数)
                    : 参数;
                _最近一次试图执行但尚未真的执行时所用的参数 = 合并后的参数;

                // Strictly greater: a call exactly one interval after the last run still waits.
                if (是否是关键消息 || 距离上次发送的实际时间间隔 > _最小执行时间间隔)
                {
                    _最近一次执行时的时间戳 = 当前的时间戳;
                    私有真正执行(合并后的参数);
                }
                else
                {
                    // Without a timer the pending value waits for the next call.
                    _计时器?.Start();
                }
            }
        }

        /// <summary>
        /// 真正地执行一次。
        /// </summary>
        protected abstract void 真正执行(T 参数);

        /// <summary>
        /// 合并两个参数，得到合并后的参数。
        /// </summary>
        /// <param name="上次合并后的参数">上一次因为发送频率限制而进行参数合并后保留下但尚未真正发出的参数。</param>
        /// <param name="正在添加的新参数">当前调用执行方法时传入的参数。</param>
        protected abstract T 合并(T 上次合并后的参数, T 正在添加的新参数);

        private void 计时器_响铃(object? sender, ElapsedEventArgs e)
        {
            lock (_锁)
            {
                // A direct run in between has already cleared the pending value, so a late tick
                // then does nothing.
                if (_最近一次试图执行但尚未真的执行时所用的参数 is { } 新合并的参数)
                {
                    var 当前的时间戳 = Stopwatch.GetTimestamp();
                    _最近一次执行时的时间戳 = 当前的时间戳;
                    _最近一次试图执行但尚未真的执行时所用的参数 = default;
                    私有真正执行(新合并的参数);
                }
            }
        }

        private void 私有真正执行(T 新合并的参数)
        {
            // The finally block clears the pending value even when 真正执行 throws, so a failed value
            // is dropped, not retried.
            try { 真正执行(新合并的参数); }
            finally { _最近一次试图执行但尚未真的执行时所用的参数 = default; }
        }
    }
}
