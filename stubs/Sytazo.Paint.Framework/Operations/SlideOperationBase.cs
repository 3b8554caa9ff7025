// Stand-in for Sytazo.Paint.Framework.Operations.SlideOperationBase (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// An undoable change to a slide, found by its id.
    /// </summary>
    public abstract class SlideOperationBase : ElementOperationBase
    {
        protected SlideOperationBase(string slideId)
            : base(slideId)
        {
        }
    }
}
