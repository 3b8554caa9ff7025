// Stand-in for Sytazo.Paint.Framework.CompositeMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A mode made of operations that each handle part of the input.
    /// </summary>
    public abstract class CompositeMode : Mode
    {
        /// <summary>
        /// The operations that handle the mode's input, in order.
        /// </summary>
        protected System.Collections.Generic.IList<SelectionForBoardModeOperationBase> ModeOperations { get; } =
            new System.Collections.Generic.List<SelectionForBoardModeOperationBase>();

        protected override void OnSwitchOn()
        {
            foreach (var operation in ModeOperations)
            {
                operation.CurrentSlide = CurrentSlide!;
            }
        }

        protected CompositeMode()
        {
        }

        protected CompositeMode(ModeSettings settings)
            : base(settings)
        {
        }
    }
}
