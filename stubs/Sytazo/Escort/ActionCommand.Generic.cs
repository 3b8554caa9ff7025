// Stand-in for Sytazo.Escort.ActionCommand<T> (the maker's MVVM library).
using System;
using System.Windows.Input;

namespace Sytazo.Escort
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
