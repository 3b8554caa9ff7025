// Stand-in for Sytazo.Windows.Controls.ValueChangedRoutedEventHandler (the maker's WPF library).

namespace Sytazo.Windows.Controls
{
    public delegate void ValueChangedRoutedEventHandler<T>(object sender, ValueChangedRoutedEventArgs<T> e);
}
