// Stand-in for Sytazo.Paint.Framework.AddElementsOperation (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Undo step of adding elements to a slide.
    /// </summary>
    public class AddElementsOperation : ElementOperationBase
    {
        private readonly Slide _slide;
        private readonly Element[] _elements;

        public AddElementsOperation(Slide slide, IEnumerable<Element> elements) : base(slide.Id)
        {
            _slide = slide;
            _elements = elements.ToArray();
        }

        public AddElementsOperation(Slide slide, params Element[] elements) : this(slide, (IEnumerable<Element>) elements)
        {
        }

        public IReadOnlyList<Element> Elements => _elements;

        protected override void OnUndo() => _slide.Remove(_elements);

        protected override void OnRedo() => _slide.Add(_elements);
    }
}
