/*
 * Shows a message briefly. ShowMessage sets the bound text, makes the control visible and restarts
 * the storyboard, and the completion handler clears the border's opacity animation and hides the
 * control again.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    public partial class ToastControl
    {
        private readonly Storyboard _showMessageStoryboard;

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(ToastControl), new PropertyMetadata(null));

        public ToastControl()
        {
            InitializeComponent();
            _showMessageStoryboard = Resources["Style.ShowMessage"] as Storyboard;
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public void ShowMessage(string message)
        {
            Message = message;

            // Stopping first restarts the sequence when a message is already showing, so the
            // newest one gets the full display time.
            _showMessageStoryboard?.Stop();
            // The storyboard fades the border in and, a second later, out again.
            Visibility = Visibility.Visible;
            _showMessageStoryboard?.Begin();
        }

        private void Timeline_OnCompleted(object sender, EventArgs e)
        {
            MessageBorder.BeginAnimation(OpacityProperty, null);
            Visibility = Visibility.Hidden;
        }
    }
}
