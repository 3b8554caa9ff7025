// Stand-in for Sytazo.Paint.Framework.Operations.SelectionForElementModeOperation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Selects the tapped element (or clears the selection) in an element mode.
    /// </summary>
    public class SelectionForElementModeOperation : IModePrepareOperation, IModeTapOperation
    {
        public Slide? CurrentSlide { get; set; }

        public void OnSwitchOn()
        {
        }

        public void OnSwitchOff()
        {
        }

        public void OnTap(ModeInputEventArgs e)
        {
            if (e.Element != null)
            {
                CurrentSlide?.ClearAndSelect(e.Element);
            }
            else
            {
                CurrentSlide?.ClearAndSelect();
            }
        }
    }
}
