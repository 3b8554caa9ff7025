/*
 * Binding converter that shows just the file name of a path, or null when no file exists there;
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Sytazo.IxvaVex.UI.Feedback;

/// <summary>
/// FilePathToFileNameConverter
/// </summary>
public class FilePathToFileNameConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null path yields null, since File.Exists returns false for it.
        var path = (string)value;
        if (!File.Exists(path))
        {
            return null;
        }

        return Path.GetFileName(path);
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
