/*
 * Three values naming which touch information source comes first for eraser gestures; None is
 * zero.
 */
namespace Sytazo.Paint.Inks 
{
    public enum EraserGestureTouchInfoSource
    {
        None,
        TouchSdkFirst,
        WpfTouchPointFirst,
    }
}
