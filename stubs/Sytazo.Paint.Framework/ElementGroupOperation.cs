// Stand-in for Sytazo.Paint.Framework.ElementGroupOperation (the maker's whiteboard framework).
using Sytazo.Documents;
using Sytazo.Paint.Framework.Elements;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Undo step of a group or ungroup.
    /// </summary>
    public class ElementGroupOperation : IOperation
    {
        private readonly Slide _slide;
        private readonly ElementGroupingResult _result;

        public ElementGroupOperation(Slide slide, ElementGroupingResult result)
        {
            _slide = slide;
            _result = result;
        }

        public Slide GetSlide() => _slide;

        public void Undo() => _result.Undo(this);

        public void Redo() => _result.Redo(this);
    }
}
