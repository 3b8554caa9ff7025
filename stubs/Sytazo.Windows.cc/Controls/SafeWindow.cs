// Stand-in for Sytazo.Windows.Controls.SafeWindow (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// A window that can be closed more than once without throwing.
    /// </summary>
    public class SafeWindow : Window
    {
    }
}
