/*
 * Maps one or more counts to a Visibility by checking whether every count is above a threshold
 * read from the parameter.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

namespace Sytazo.IxvaVex.UI.Feedback;

[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
public static class CountToVisibilityConverterHelper
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public static Visibility MultiIntConvertToVisibility(object[] values, object parameter, bool isReverse)
    {
        int startNum;

        // A null value becomes 0, while a boxed value that is not an int throws
        // InvalidCastException on the unbox.
        var list = values.Select(value => ((int?)value).GetValueOrDefault()).ToList();
        // TryParse leaves startNum at 0 on failure, so a null or non-numeric parameter means a
        // threshold of 0. Example: parameter "2" with counts {3, 5} gives Visible, and {3, 2}
        // gives Collapsed.
        _ = int.TryParse((parameter ?? "").ToString(), out startNum);

        if (!isReverse)
        {
            // All is true for an empty list, so no values yields Visible, or Collapsed when
            // reversed.
            if (list.All(num => num > startNum))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        else
        {
            if (list.All(num => num > startNum))
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }
    }
}
