// Stand-in for Sytazo.Windows.Threading.DispatcherTask (the maker's WPF library).
using System;
using System.Windows.Threading;

namespace Sytazo.Windows.Threading
{
    /// <summary>
    /// Runs an action once a delay (milliseconds) has passed since the last run request.
    /// </summary>
    public class DispatcherTask
    {
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Runs the action once after the delay, on the current dispatcher.
        /// </summary>
        public static DispatcherTask Start(double milliseconds, Action action)
        {
            var task = new DispatcherTask(Math.Max(0, milliseconds), action);
            task.Run();
            return task;
        }

        public DispatcherTask(double milliseconds, Action action)
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            _timer.Tick += (s, e) =>
            {
                _timer.Stop();
                action();
            };
        }

        /// <summary>
        /// Whether the task has been started and not yet run or stopped.
        /// </summary>
        public bool HasStarted => _timer.IsEnabled;

        public void Restart() => Run();

        public void Run()
        {
            _timer.Stop();
            _timer.Start();
        }

        public void Stop() => _timer.Stop();
    }
}
