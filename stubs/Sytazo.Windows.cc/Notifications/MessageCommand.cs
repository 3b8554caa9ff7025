// Stand-in for Sytazo.Windows.Notifications.MessageCommand (the maker's WPF library): a labelled
// choice that runs an action.
using System;

namespace Sytazo.Windows.Notifications
{
    public class MessageCommand : IMessageCommand
    {
        private readonly Action? _action;

        public MessageCommand(string? label, MessageResult result, Action? action = null)
        {
            Label = label;
            Result = result;
            _action = action;
        }

        public static MessageCommand Cancel { get; } = new(null, MessageResult.Canceled);

        public string? Label { get; }

        public MessageResult Result { get; }

        public bool IsDefault { get; set; }

        public event EventHandler? CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object? parameter) => true;

        public void Execute(object? parameter) => _action?.Invoke();
    }
}
