// Stand-in for Sytazo.Paint.Framework.EraserMode (the maker's whiteboard framework): erasing elements
// is the framework's engine; here the mode removes the erasable elements under the input.
namespace Sytazo.Paint.Framework
{
    public class EraserMode : Mode, IEraserMode
    {
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (e.Element is { IsErasable: true } element && CurrentSlide != null)
            {
                CurrentSlide.Remove(element);
            }
        }
    }
}
