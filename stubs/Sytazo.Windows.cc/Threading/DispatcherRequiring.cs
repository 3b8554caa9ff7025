// Stand-in for Sytazo.Windows.Threading.DispatcherRequiring (the maker's WPF library).
using System;
using System.Windows.Threading;

namespace Sytazo.Windows.Threading
{
    /// <summary>
    /// Coalesces many requests into one run of an action at the next dispatcher idle.
    /// </summary>
    public class DispatcherRequiring
    {
        private readonly Action _action;
        private readonly DispatcherPriority _priority;
        private readonly Dispatcher _dispatcher;
        private bool _isRequired;

        public DispatcherRequiring(Action action, DispatcherPriority priority = DispatcherPriority.Background)
        {
            _action = action;
            _priority = priority;
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Require()
        {
            if (_isRequired)
            {
                return;
            }

            _isRequired = true;
            _dispatcher.BeginInvoke(new Action(() =>
            {
                _isRequired = false;
                _action();
            }), _priority);
        }
    }
}
