// Stand-in for Sytazo.Paint.Framework.ElementGroupChangedRoutedEventArgs (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class ElementGroupChangedRoutedEventArgs : RoutedEventArgs
    {
        public ElementGroupChangedRoutedEventArgs(RoutedEvent routedEvent, Element group, IEnumerable<Element> elements) : base(routedEvent, group)
        {
            Group = group;
            Elements = elements;
        }

        public Element Group { get; }

        public IEnumerable<Element> Elements { get; }
    }
}
