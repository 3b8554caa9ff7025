/*
 * Outcome codes for starting a mirror, with explicit values 0 through 4.
 */
namespace Sytazo.IxvaVex.WebRtcAssistant;

internal enum StartMirrorResult
{
    Success = 0,
    AlreadyStarted = 1,
    MissingParameter = 2,
    Timeout = 3,
    Failed = 4
}
