// Stand-in for Sytazo.Windows.Input.DelegateCommand<T> (the maker's WPF library).
using System;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// A command whose parameter is passed on as <typeparamref name="T"/>; a null or mismatched
    /// parameter is passed as default.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute) => _execute = execute;

        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => _execute(parameter is T value ? value : default!);
    }
}
