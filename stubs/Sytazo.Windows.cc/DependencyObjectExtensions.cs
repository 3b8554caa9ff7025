// Stand-in for Sytazo.Windows.DependencyObjectExtensions (the maker's WPF library).
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows
{
    /// <summary>
    /// Visual tree helpers.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        public static T? VisualAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var current = VisualTreeHelper.GetParent(element); current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is T t)
                {
                    return t;
                }
            }

            return null;
        }
    }
}
