// Stand-in for Sytazo.Paint.Framework.RoutedCollectionChangedEventHandler (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public delegate void RoutedCollectionChangedEventHandler<T>(object sender, RoutedCollectionChangedEventArgs<T> e);
}
