// Stand-in for Sytazo.Paint.Framework.TransformRoutedEventArgs (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A transform of elements on a slide.
    /// </summary>
    public class TransformRoutedEventArgs : RoutedEventArgs
    {
        public TransformRoutedEventArgs(RoutedEvent routedEvent, Slide slide, IEnumerable<Element> transformingElements) : base(routedEvent)
        {
            Slide = slide;
            TransformingElements = System.Linq.Enumerable.ToList(transformingElements);
        }

        public TransformRoutedEventArgs(RoutedEvent routedEvent, Slide slide, IEnumerable<Element> transformingElements,
            TransformBehavior primaryBehavior, TransformBehavior currentBehavior) : this(routedEvent, slide, transformingElements)
        {
            PrimaryBehavior = primaryBehavior;
            CurrentBehavior = currentBehavior;
        }

        public Slide? Slide { get; }

        public IList<Element> TransformingElements { get; }

        public TransformBehavior PrimaryBehavior { get; set; }

        public TransformBehavior CurrentBehavior { get; set; }
    }
}
