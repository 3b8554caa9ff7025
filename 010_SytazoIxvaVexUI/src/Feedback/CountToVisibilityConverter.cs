/*
 * Single-value converter that maps a count to Visibility by wrapping the bound value in a
 * one-element array and delegating to CountToVisibilityConverterHelper, with the converter
 * parameter as the threshold and IsReverse swapping Visible and Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.IxvaVex.UI.Feedback;

/// <summary>
/// CountToVisibilityConverter
/// </summary>
public class CountToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Gets or sets 是否反转，true则反转。
    /// </summary>
    public bool IsReverse
    {
        get;
        set;
    }

    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return CountToVisibilityConverterHelper.MultiIntConvertToVisibility(new[] { value }, parameter, IsReverse);
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
