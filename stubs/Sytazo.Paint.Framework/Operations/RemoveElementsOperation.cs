// Stand-in for Sytazo.Paint.Framework.Operations.RemoveElementsOperation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Undo step of removing elements from a slide.
    /// </summary>
    public class RemoveElementsOperation : ElementOperationBase
    {
        private readonly Slide _slide;
        private readonly Element[] _elements;

        public RemoveElementsOperation(Slide slide, params Element[] elements) : base(slide.Id)
        {
            _slide = slide;
            _elements = elements;
        }

        public RemoveElementsOperation(Slide slide, System.Collections.Generic.IEnumerable<Element> elements) : this(slide, System.Linq.Enumerable.ToArray(elements))
        {
        }

        protected override void OnUndo() => _slide.Add(_elements);

        protected override void OnRedo() => _slide.Remove(_elements);
    }
}
