// Stand-in for Sytazo.Paint.Framework.Operations.ElementOperation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// An undoable change to one element.
    /// </summary>
    public abstract class ElementOperation : ElementOperationBase
    {
        protected ElementOperation(Element element) : base(Slide.GetSlide(element)?.Id ?? string.Empty) => Element = element;

        /// <summary>
        /// An undoable change to elements of the slide, which the subclass keeps itself.
        /// </summary>
        protected ElementOperation(Slide slide) : base(slide.Id) => Element = null!;

        public Element Element { get; }
    }
}
