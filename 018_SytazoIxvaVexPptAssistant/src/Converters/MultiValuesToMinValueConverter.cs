/*
 * Returns the smallest of a multi-binding's values as a double by parsing each value's text.
 * Values that are null or do not parse are skipped, and 0 is returned when none parse.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sytazo.IxvaVex.PptAssistant.Converters
{
    internal class MultiValuesToMinValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double? minValue = null;
            foreach (var value in values)
            {
                if (double.TryParse(value?.ToString(), out var doubleValue))
                {
                    // The first parsed number seeds the minimum. For inputs "3", 1.5 and null the
                    // result is 1.5.
                    minValue = (minValue ?? doubleValue);
                    minValue = Math.Min(minValue.Value, doubleValue);
                }
            }

            return minValue ?? 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
