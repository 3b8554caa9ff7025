// Stand-in for Sytazo.Windows.Threading.ThreadSwitcher (the maker's WPF library).
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Sytazo.Windows.Threading
{
    public static class ThreadSwitcher
    {
        /// <summary>
        /// Awaiting the result continues on <paramref name="dispatcher"/>'s thread (at once when
        /// already there).
        /// </summary>
        public static DispatcherThreadSwitcher ResumeForegroundAsync(Dispatcher dispatcher) => new(dispatcher);

        public readonly struct DispatcherThreadSwitcher : INotifyCompletion
        {
            private readonly Dispatcher _dispatcher;

            public DispatcherThreadSwitcher(Dispatcher dispatcher) => _dispatcher = dispatcher;

            public DispatcherThreadSwitcher GetAwaiter() => this;

            public bool IsCompleted => _dispatcher.CheckAccess();

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation) => _dispatcher.BeginInvoke(continuation);
        }
    }
}
