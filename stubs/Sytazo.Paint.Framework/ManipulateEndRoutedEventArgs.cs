// Stand-in for Sytazo.Paint.Framework.ManipulateEndRoutedEventArgs (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    public class ManipulateEndRoutedEventArgs : TransformRoutedEventArgs
    {
        private readonly List<Element> _suppressed = new List<Element>();

        public ManipulateEndRoutedEventArgs(Slide slide, IEnumerable<Element> elements)
            : base(Transformer.TransformCompletedEvent, slide, elements.ToList())
        {
        }

        public bool IsAbsoluteMatrix { get; set; }

        /// <summary>
        /// Elements whose default undo step a handler has taken over.
        /// </summary>
        public IReadOnlyList<Element> ElementsThatOperationHasSuppressed => _suppressed;

        public void SuppressOperation(params Element[] elements) => _suppressed.AddRange(elements);
    }
}
