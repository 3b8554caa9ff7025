// Stand-in for Sytazo.Paint.Framework.RoutedCollectionChangedEventArgs (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class RoutedCollectionChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedCollectionChangedEventArgs(RoutedEvent? routedEvent, IList<T> newItems, IList<T> oldItems) : base(routedEvent)
        {
            NewItems = newItems;
            OldItems = oldItems;
        }

        public IList<T> NewItems { get; }

        public IList<T> OldItems { get; }

        /// <summary>
        /// The items the change is about: the added ones, or the removed ones when none were added.
        /// </summary>
        public IList<T> Items => NewItems.Count > 0 ? NewItems : OldItems;
    }
}
