// Stand-in for Sytazo.Escort.ActionCommand (the maker's MVVM library).
using System;
using System.Windows.Input;

namespace Sytazo.Escort
{
    /// <summary>
    /// A command that always can execute and runs one action.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action _action;

        public ActionCommand(Action action) => _action = action;

        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => _action();
    }
}
