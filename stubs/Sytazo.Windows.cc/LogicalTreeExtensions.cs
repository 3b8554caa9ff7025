// Stand-in for the maker's LogicalAncestor extension (Sytazo.Windows): the nearest logical ancestor
// of a type.
using System.Windows;

namespace Sytazo.Windows
{
    public static class LogicalTreeExtensions
    {
        public static T? LogicalAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var current = LogicalTreeHelper.GetParent(element); current != null; current = LogicalTreeHelper.GetParent(current))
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
