// Stand-in for Sytazo.Paint.Framework.ExclusiveModeFilter (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Marks controls whose input no board mode may take.
    /// </summary>
    public static class ExclusiveModeFilter
    {
        public static readonly DependencyProperty IsExclusiveModeProperty = DependencyProperty.RegisterAttached(
            "IsExclusiveMode", typeof(bool), typeof(ExclusiveModeFilter), new PropertyMetadata(false));

        public static void SetIsExclusiveMode(DependencyObject element, bool value) => element.SetValue(IsExclusiveModeProperty, value);
    }
}
