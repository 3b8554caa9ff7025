/*
 * Computes a thumbnail height from a reference Size and a target width. It keeps the size's aspect
 * ratio and rounds up to an even number; any input other than exactly two values yields 0.0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.Norvavan.PhotoShows
{
    class SizeRatioWithWidthToHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values is null || values.Length != 2)
            {
                return 0.0;
            }
            var size = (Size)values[0];
            // Example: size 1500x840 and width 301 give 168.56, halved 84.28, ceiling 85, so 170.
            return Math.Ceiling((double)values[1] / size.Width * size.Height / 2) * 2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
