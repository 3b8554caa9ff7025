// Stand-in for Sytazo.Paint.Framework.UIPerformance (the maker's whiteboard framework).
using System.Windows;
using Sytazo.Paint.Performance;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Holds the performance collector of a board.
    /// </summary>
    public static class UIPerformance
    {
        public static readonly DependencyProperty PerformanceCollectorProperty = DependencyProperty.RegisterAttached(
            "PerformanceCollector", typeof(IPerformanceCollector), typeof(UIPerformance), new PropertyMetadata(null));

        public static void SetPerformanceCollector(DependencyObject element, IPerformanceCollector value) =>
            element.SetValue(PerformanceCollectorProperty, value);

        public static IPerformanceCollector? GetPerformanceCollector(DependencyObject element) =>
            (IPerformanceCollector?) element.GetValue(PerformanceCollectorProperty);
    }
}
