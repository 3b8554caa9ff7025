// Stand-in for Sytazo.Windows.Controls.ValueChangedRoutedEventArgs (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Controls
{
    public class ValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public ValueChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue) : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
