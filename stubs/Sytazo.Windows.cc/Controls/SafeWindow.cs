// Stand-in for Sytazo.Windows.Controls.SafeWindow (the maker's WPF library).
using System;
using System.Windows;

namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// A window that can be shown and closed from anywhere on its thread: Show after Close does
    /// nothing instead of throwing.
    /// </summary>
    public class SafeWindow : Window
    {
        private bool _isWindowClosed;

        protected override void OnClosed(EventArgs e)
        {
            _isWindowClosed = true;
            base.OnClosed(e);
        }

        public new void Show()
        {
            if (_isWindowClosed)
            {
                return;
            }

            base.Show();
        }
    }
}
