// Stand-in for Sytazo.Paint.Framework.Settings.ModeControllerOperationProxy (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// Drives a mode that is not the board's active one.
    /// </summary>
    public class ModeControllerOperationProxy
    {
        public ModeControllerOperationProxy(Mode mode) => Mode = mode;

        public Mode Mode { get; }

        public void SetCurrentSlide(Slide? slide) => Mode.CurrentSlide = slide;

        public void SetHitTestController(HitTestController controller) => Mode.HitTestController = controller;
    }
}
