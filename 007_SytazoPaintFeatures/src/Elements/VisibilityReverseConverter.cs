/*
 * Binding converter that turns Visible into Collapsed and every other Visibility into Visible, in
 * both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.Paint.Features.Elements
{
    /// <summary>
    /// 可见性反转转换器
    /// </summary>
    public class VisibilityReverseConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed Visibility. Hidden maps to Visible just as Collapsed does,
            // so converting back doesn't always return the original value.
            return ((Visibility) value) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Visibility) value) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
