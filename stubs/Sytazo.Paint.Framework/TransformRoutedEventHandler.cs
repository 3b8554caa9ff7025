// Stand-in for Sytazo.Paint.Framework.TransformRoutedEventHandler (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public delegate void TransformRoutedEventHandler(object sender, TransformRoutedEventArgs e);
}
