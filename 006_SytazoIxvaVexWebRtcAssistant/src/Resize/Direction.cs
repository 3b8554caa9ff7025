/*
 * Names the four corners. Members take the implicit values 0 to 3.
 */
using Sytazo.Windows.Native.Win32;

namespace Sytazo.IxvaVex.WebRtcAssistant.Resize;

internal enum Direction
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
