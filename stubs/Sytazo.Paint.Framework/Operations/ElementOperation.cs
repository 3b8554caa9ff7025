// Stand-in for Sytazo.Paint.Framework.Operations.ElementOperation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// An undoable change to one element.
    /// </summary>
    public abstract class ElementOperation : ElementOperationBase
    {
        protected ElementOperation(Element element) : base(Slide.GetSlide(element)?.Id ?? string.Empty) => Element = element;

        public Element Element { get; }
    }
}
