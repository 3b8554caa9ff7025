// Stand-in for Sytazo.Paint.Framework.Operations.ElementOperationBase (the maker's whiteboard framework).
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// An undoable change to the elements of one slide.
    /// </summary>
    public abstract class ElementOperationBase : IOperation
    {
        protected ElementOperationBase(string slideId) => SlideId = slideId;

        public string SlideId { get; }

        /// <summary>
        /// The slide the change was made on, while it is alive.
        /// </summary>
        public Slide? GetSlide() => Slide.FindById(SlideId);

        public void Undo() => OnUndo();

        public void Redo() => OnRedo();

        protected abstract void OnUndo();

        protected abstract void OnRedo();
    }
}
