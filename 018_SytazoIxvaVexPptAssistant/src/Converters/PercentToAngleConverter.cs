/*
 * Maps a percentage to an angle in degrees and back. Results are clamped to 0–360 on the way out
 * and to 0–100 on the way back, and text that does not parse yields 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sytazo.IxvaVex.PptAssistant.Converters
{
    internal class PercentToAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !double.TryParse(value.ToString(), out var percent))
            {
                return 0;
            }

            // For example 25 becomes 90, and 150 becomes 540, which the clamp below limits to 360.
            var angle = percent / 100 * 360;
            if (angle < 0)
            {
                angle = 0;
            }
            if (angle > 360)
            {
                angle = 360;
            }
            return angle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !double.TryParse(value.ToString(), out var angle))
            {
                return 0;
            }
            // The inverse: 90 degrees gives 25 percent, and 720 gives 200, clamped to 100.
            var percent = angle / 360 * 100;
            if (percent < 0)
            {
                percent = 0;
            }
            if (percent > 100)
            {
                percent = 100;
            }
            return percent;
        }
    }
}
