// Stand-in for Sytazo.Paint.Framework.Mode (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A board input mode: receives the input of the current slide while switched on.
    /// </summary>
    public abstract partial class Mode : DependencyObject
    {
        protected Mode()
            : this(new ModeSettings())
        {
        }

        protected Mode(ModeSettings settings) => ModeSettings = settings;

        public ModeSettings ModeSettings { get; }

        public Slide? CurrentSlide { get; set; }

        public bool IsSwitchedOn { get; private set; }

        public Board? GetBoard() => CurrentSlide == null ? null : Board.GetBoard(CurrentSlide);

    /// <summary>
    /// The settings of the board this mode works on.
    /// </summary>
    protected T GetSetting<T>() where T : Settings.BoardSettings, new() =>
        (CurrentSlide == null ? Settings.BoardSettingsProvider.Current : CurrentSlide.Settings()).GetSettings<T>();

        public void SwitchOn()
        {
            IsSwitchedOn = true;
            OnSwitchOn();
        }

        public void SwitchOff()
        {
            IsSwitchedOn = false;
            OnSwitchOff();
        }

        protected virtual void OnSwitchOn()
        {
        }

        protected virtual void OnSwitchOff()
        {
        }

        protected virtual void OnInputStarting(ModeInputEventArgs e)
        {
        }

        protected virtual void OnInputCompleted(ModeInputEventArgs e)
        {
        }

        protected virtual void OnDeviceMove(ModeInputEventArgs e)
        {
        }

        protected virtual void OnDeviceDown(ModeInputEventArgs e)
        {
        }

        protected virtual void OnDeviceUp(ModeInputEventArgs e)
        {
        }

        protected virtual void OnDeviceHover(ModeInputEventArgs e)
        {
        }

        /// <summary>
        /// Hands one input of the board to the mode.
        /// </summary>
        public void RaiseDeviceDown(ModeInputEventArgs e)
        {
            _devices.Add(e.Id);
            OnDeviceDown(e);
        }

        public void RaiseDeviceMove(ModeInputEventArgs e) => OnDeviceMove(e);

        public void RaiseDeviceUp(ModeInputEventArgs e)
        {
            _devices.Remove(e.Id);
            OnDeviceUp(e);
        }

        protected virtual void OnElementClicked(ModeInputEventArgs e)
        {
        }

        protected virtual void OnElementDragStarted(ModeInputDragEventArgs e)
        {
        }

        protected virtual void OnElementDragCompleted(ModeInputDragEventArgs e)
        {
        }
    }
}
