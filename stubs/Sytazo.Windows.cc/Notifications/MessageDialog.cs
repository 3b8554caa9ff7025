// Stand-in for Sytazo.Windows.Notifications.MessageDialog (the maker's WPF library): what a message
// dialog shows and the choices it offers.
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows.Notifications
{
    public class MessageDialog
    {
        public Window? OwnerWindow { get; set; }

        public object? Content { get; set; }

        public IList<IMessageCommand> Commands { get; } = new List<IMessageCommand>();
    }
}
