// Stand-in for Sytazo.Windows.Threading.ThreadSwitcher (the maker's WPF library).
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Sytazo.Windows.Threading
{
    public static class ThreadSwitcher
    {
        /// <summary>
        /// Awaiting this continues on the dispatcher's thread.
        /// </summary>
        public static DispatcherSwitcher ResumeForegroundAsync(this Dispatcher dispatcher) => new DispatcherSwitcher(dispatcher);

        public readonly struct DispatcherSwitcher : INotifyCompletion
        {
            private readonly Dispatcher _dispatcher;

            public DispatcherSwitcher(Dispatcher dispatcher) => _dispatcher = dispatcher;

            public DispatcherSwitcher GetAwaiter() => this;

            public bool IsCompleted => _dispatcher.CheckAccess();

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation) => _dispatcher.BeginInvoke(continuation);
        }
    }
}
