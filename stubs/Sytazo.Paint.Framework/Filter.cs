// Stand-in for Sytazo.Paint.Framework.Filter (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A mode that watches the input of another mode and may switch to its own target mode.
    /// </summary>
    public abstract class Filter : Mode
    {
        public virtual bool IsEnabled { get; set; } = true;

        public Mode? ActiveTargetMode { get; private set; }

        protected virtual Mode? GetTargetMode() => null;

        protected virtual void ActivateTargetMode()
        {
            ActiveTargetMode = GetTargetMode();
            if (ActiveTargetMode != null)
            {
                ActiveTargetMode.CurrentSlide = CurrentSlide;
                ActiveTargetMode.SwitchOn();
            }
        }

        protected void DeactivateTargetMode()
        {
            ActiveTargetMode?.SwitchOff();
            ActiveTargetMode = null;
        }
    }
}
