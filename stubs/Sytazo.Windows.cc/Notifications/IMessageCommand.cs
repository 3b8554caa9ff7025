// Stand-in for Sytazo.Windows.Notifications.IMessageCommand (the maker's WPF library): a choice of a
// message dialog.
using System.Windows.Input;

namespace Sytazo.Windows.Notifications
{
    public interface IMessageCommand : ICommand
    {
        MessageResult Result { get; }

        string? Label { get; }
    }
}
