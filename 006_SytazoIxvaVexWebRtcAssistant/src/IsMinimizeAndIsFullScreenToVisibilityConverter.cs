/*
 * Combines a minimized flag and a full-screen flag into one Visibility for a WPF multi-binding.
 * The minimized state always hides; otherwise IsReverse picks whether full screen or non-full
 * screen shows.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.IxvaVex.WebRtcAssistant;

internal class IsMinimizeAndIsFullScreenToVisibilityConverter : IMultiValueConverter
{
    public bool IsReverse { get; set; }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Expects exactly two bools, the minimized flag first; any other count or type falls
        // through to Collapsed.
        if (values.Length == 2 && values[0] is bool && values[1] is bool)
        {
            bool isMinimize = (bool) values[0];
            bool isFullScreen = (bool) values[1];

            // Example: not minimized and in full screen gives Visible normally and Collapsed with
            // IsReverse.
            return isMinimize
                       ? Visibility.Collapsed
                       : IsReverse
                           ? isFullScreen
                                 ? Visibility.Collapsed
                                 : Visibility.Visible
                           : isFullScreen
                               ? Visibility.Visible
                               : Visibility.Collapsed;
        }

        return Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
