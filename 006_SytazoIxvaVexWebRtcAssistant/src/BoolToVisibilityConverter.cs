/*
 * Turns a bool into Visible or Collapsed for one-way WPF bindings, with IsReverse flipping which
 * value shows; anything that isn't a bool, null included, gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.IxvaVex.WebRtcAssistant;

internal class BoolToVisibilityConverter : IValueConverter
{
    public bool IsReverse { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (IsReverse)
        {
            // Reverse mode: false shows, while true or a non-bool hides.
            return value is bool && !(bool) value ? Visibility.Visible : Visibility.Collapsed;
        }
        else
        {
            return value is bool && (bool) value ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
