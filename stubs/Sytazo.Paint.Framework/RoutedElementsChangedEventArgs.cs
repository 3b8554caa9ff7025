// Stand-in for Sytazo.Paint.Framework.RoutedElementsChangedEventArgs (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework
{
    public class RoutedElementsChangedEventArgs : RoutedEventArgs
    {
        public RoutedElementsChangedEventArgs(RoutedEvent routedEvent, IList<ElementDelta> deltas, bool isFinal) : base(routedEvent)
        {
            Deltas = deltas;
        }

        public IList<ElementDelta> Deltas { get; }
    }
}
