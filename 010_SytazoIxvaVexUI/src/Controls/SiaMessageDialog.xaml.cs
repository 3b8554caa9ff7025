/*
 * Shows a MessageDialog model as a window with up to three buttons (positive, negative, cancel)
 * and records in Result which command was picked. The constructor sets the model as DataContext,
 * and InitializeCommandButtons then reads its Commands to label, style or hide each button. A
 * click stores that button's command and hides the window. Closing the window without a click
 * records Cancel and runs the model's canceled command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Sytazo.IxvaVex.UI.Helpers;

namespace Sytazo.IxvaVex.UI.Controls
{
    public partial class SiaMessageDialog
    {
        public Sytazo.Windows.Notifications.IMessageCommand? Result { get; private set; }
        
        public bool IsColorDefaultButton { get; }

        public SiaMessageDialog(Sytazo.Windows.Notifications.MessageDialog md, bool isColorDefaultButton = true)
        {
            IsColorDefaultButton = isColorDefaultButton;
            DataContext = md;
            // DataContext has to be set before InitializeCommandButtons runs, because that method
            // casts it back to MessageDialog.
            Owner = md.OwnerWindow;
            this.InitializeComponent();
            this.InitializeCommandButtons();

            Closing += this.OnClosing;
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.ScaleWindowByScreenResolution(this,RootScaleTransform, false);
            base.OnSourceInitialized(e);
        }

        private void InitializeCommandButtons()
        {
            var list = ((Sytazo.Windows.Notifications.MessageDialog)DataContext).Commands;
            var positive = list.FirstOrDefault(x => Equals(x.Result, Sytazo.Windows.Notifications.MessageResult.Positive));
            var negative = list.FirstOrDefault(x => Equals(x.Result, Sytazo.Windows.Notifications.MessageResult.Negative));
            var canceled = list.FirstOrDefault(x => Equals(x.Result, Sytazo.Windows.Notifications.MessageResult.Canceled));

            // The positive button is tagged "OK" when there is no negative command, and "Yes" when
            // a negative choice exists.
            PositiveButton.Tag = negative == null ? "OK" : "Yes";
            this.InitializeButton(this.PositiveButton, positive ,false);
            this.InitializeButton(this.NegativeButton, negative ,false);
            // Cancel is hidden when its command has no label but the positive or negative command
            // has one; for example, a positive "Save" with an unlabeled cancel shows only Save.
            this.InitializeButton(this.CancelButton, canceled, canceled?.Label == null && (positive?.Label != null || negative?.Label != null));
        }

        private void InitializeButton(Button button, Sytazo.Windows.Notifications.IMessageCommand cmd, bool forceHide)
        {
            // The command is stored even on hidden buttons, since Button_Click reads it back from
            // DataContext.
            button.DataContext = cmd;
            if (forceHide || cmd == null)
            {
                button.Visibility = Visibility.Collapsed;
                return;
            }
            button.Visibility = Visibility.Visible;
            if (cmd.Label != null)
            {
                button.Content = cmd.Label;
            }

            // The green confirm style applies only to a MessageCommand marked IsDefault, only when
            // coloring is enabled and only when the resource is found; otherwise the button keeps
            // its XAML style.
            if (cmd is Sytazo.Windows.Notifications.MessageCommand msgCommand && msgCommand.IsDefault && IsColorDefaultButton)
            {
                if (TryFindResource("Style.Button.Dialog.Confirm.GreenText") is Style confirmButtonStyle)
                {
                    button.Style = confirmButtonStyle;
                }
            }
        }

        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // A null Result means no button was clicked, for example when closing from the title
            // bar, so the dialog reports Cancel and runs the canceled command, if the model has
            // one.
            if (this.Result == null)
            {
                this.Result = Sytazo.Windows.Notifications.MessageCommand.Cancel;
                (((Sytazo.Windows.Notifications.MessageDialog)DataContext).Commands
                    .FirstOrDefault(x => Equals(x.Result, Sytazo.Windows.Notifications.MessageResult.Canceled)))?.Execute(null);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var cmd = (Sytazo.Windows.Notifications.IMessageCommand)((Button)e.Source).DataContext;
            this.Result = cmd;
            // Hide, unlike Close, does not raise Closing, so the chosen Result is not replaced
            // with Cancel here.
            this.Hide();
        }
    }
}
