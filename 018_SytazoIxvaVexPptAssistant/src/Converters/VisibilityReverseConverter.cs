/*
 * Swaps Visible for Hidden in both binding directions. Any other value, including Collapsed, comes
 * out as Visible, and the value must be a Visibility or the cast throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.IxvaVex.PptAssistant.Converters
{
    internal class VisibilityReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
