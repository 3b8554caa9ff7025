// Stand-in for Sytazo.Paint.Framework.GroupEvents (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public static class GroupEvents
    {
        public static readonly RoutedEvent GroupingEvent = EventManager.RegisterRoutedEvent(
            "Grouping", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GroupEvents));

        public static readonly RoutedEvent GroupedEvent = EventManager.RegisterRoutedEvent(
            "Grouped", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GroupEvents));

        public static readonly RoutedEvent UngroupingEvent = EventManager.RegisterRoutedEvent(
            "Ungrouping", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GroupEvents));

        public static readonly RoutedEvent UngroupedEvent = EventManager.RegisterRoutedEvent(
            "Ungrouped", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GroupEvents));
    }
}
