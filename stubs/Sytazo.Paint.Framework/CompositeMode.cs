// Stand-in for Sytazo.Paint.Framework.CompositeMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A mode made of operations that each handle part of the input.
    /// </summary>
    public abstract class CompositeMode : Mode
    {
        protected CompositeMode()
        {
        }

        protected CompositeMode(ModeSettings settings)
            : base(settings)
        {
        }
    }
}
