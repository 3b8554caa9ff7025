/*
 * Result codes for a window-state change, with fixed integer values.
 */
namespace Sytazo.IxvaVex.WebRtcAssistant;

internal enum ChangeWindowStatesResult
{
    Success = 0,
    BadParameter = 1,
    NotStarted = 2,
}
