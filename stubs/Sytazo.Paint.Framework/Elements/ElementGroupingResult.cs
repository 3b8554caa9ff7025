// Stand-in for Sytazo.Paint.Framework.Elements.ElementGroupingResult (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Elements
{
    /// <summary>
    /// Result of a group or ungroup, undoable through its operation.
    /// </summary>
    public abstract class ElementGroupingResult
    {
        protected ElementGroupingResult(Slide slide) => Slide = slide;

        public Slide Slide { get; }

        public abstract void Undo(ElementGroupOperation elementGroupOperation);

        public abstract void Redo(ElementGroupOperation elementGroupOperation);
    }
}
