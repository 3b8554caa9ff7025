// Stand-in for Sytazo.Paint.Framework.Controls.Texts.CharChangeRoutedEventArgs (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public class CharChangeRoutedEventArgs : RoutedEventArgs
    {
        public CharChangeRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }
}
