using System.Windows;
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.UI.Controls;
using Sytazo.Windows.Notifications;

namespace Sytazo.IxvaVex.UI.Dialogs;

/// <summary>
/// Shows SIA.Notification's messages in a message dialog with one confirm button, over the given
/// window.
/// </summary>
internal class MessageDialogNotification : INotification
{
    public void ShowInfo(string message, object? owner = null)
    {
        // Callers may be off the UI thread; the dialog is shown without blocking them.
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            var messageDialog = new MessageDialog
            {
                OwnerWindow = owner as Window,
                Content = Container.Current.Get<IMessageDialogGenerator>().GenerateContent(message, (string)null!),
            };
            messageDialog.Commands.Add(new MessageCommand("确定", MessageResult.Positive) { IsDefault = true });

            var dialog = new SiaMessageDialog(messageDialog);
            dialog.ShowDialog();
            // A clicked button only hides the dialog.
            dialog.Close();
        });
    }
}
