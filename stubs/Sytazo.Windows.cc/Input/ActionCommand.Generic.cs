// Stand-in for Sytazo.Windows.Input.ActionCommand<T> (the maker's WPF library).
using System;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    public class ActionCommand<T> : ICommand
    {
        private readonly Action<T> _action;

        public ActionCommand(Action<T> action) => _action = action;

        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => _action((T)parameter!);
    }
}
