// Stand-in for Sytazo.Paint.Framework.ManipulateStartRoutedEventArgs (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    public class ManipulateStartRoutedEventArgs : TransformRoutedEventArgs
    {
        public ManipulateStartRoutedEventArgs(Slide slide, IEnumerable<Element> elements)
            : base(Transformer.TransformStartedEvent, slide, elements.ToList())
        {
        }
    }
}
